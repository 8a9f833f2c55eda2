/*
 * Picks a material for a wall from the layers of its type's compound structure and returns that
 * material's name, with its integer id passed back through the ref parameter. Both methods walk
 * the same layer list and differ only in which matching layer wins: the interior reader takes the
 * last one, the exterior reader takes the first one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.Common.Controls.RoomData.HellperClasses
{
    class WallMaterials
    {
        /// <summary>
        /// Залучення/Зчитування параметру "інтер'єрний матеріал стіни" елементу Wall
        /// </summary>
        /// <param name="oWall">Елемент Wall</param>
        /// <returns>"інтер'єрний матеріал стіни" в якості рядку string</returns>
        public static string GetWallInteriorMaterial( ref Wall oWall,ref Int32 id)
        {
            Material material = null;

            if (oWall.WallType != null)
            {
                CompoundStructure wallComp = oWall.WallType.GetCompoundStructure();
                if (wallComp != null)
                {
                    IList<CompoundStructureLayer> layers = wallComp.GetLayers();
                    if (layers != null)
                    {
                        // Every layer is visited and each Material found overwrites the previous
                        // one, so the last material layer in list order wins. For example, with
                        // layers Brick, Insulation, Gypsum, the result is Gypsum.
                        foreach (CompoundStructureLayer layer in layers)
                        {
                            Element e = ElementInfoCS.GetElement(oWall.Document, layer.MaterialId.IntegerValue);
                            if (e is Material)
                                material = e as Material;
                        }
                    }
                }
            }

            // When the wall type is null, has no compound structure, or no layer resolves to a
            // Material, an empty string is returned and id keeps whatever value the caller passed
            // in.
            if (material == null)
                return "";
            id = material.Id.IntegerValue;
            return material.Name;
        }
        /// <summary>
        /// Залучення/Зчитування параметру "Зовнішній матеріал стіни" елементу Wall
        /// </summary>
        /// <param name="oWall">Елемент Wall</param>
        /// <returns>"Зовнішній матеріал стіни" в якості рядку string</returns>
        public static string GetWallExteriorMaterial(ref Wall oWall,ref Int32 id)
        {
            Material material = null;

            if (oWall.WallType != null)
            {
                CompoundStructure wallComp = oWall.WallType.GetCompoundStructure();
                if (wallComp != null)
                {
                    IList<CompoundStructureLayer> layers = wallComp.GetLayers();
                    if (layers != null)
                    {
                        // The loop stops at the first layer that resolves to a Material. With
                        // layers Brick, Insulation, Gypsum, the result is Brick.
                        foreach (CompoundStructureLayer layer in layers)
                        {
                            Element e = ElementInfoCS.GetElement(oWall.Document, layer.MaterialId.IntegerValue);
                            if (e is Material)
                            {
                                material = e as Material;
                                break;
                            }
                        }
                    }
                }
            }

            // As in the interior reader, id is written only on success, so callers should not read
            // it after an empty result.
            if (material == null)
                return "";
            id = material.Id.IntegerValue;
            return material.Name;
        }
    }
}
