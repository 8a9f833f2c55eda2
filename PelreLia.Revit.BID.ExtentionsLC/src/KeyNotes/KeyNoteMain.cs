/*
 * Lets the user pick one keynote for a set of Revit elements and writes its key into a named
 * string parameter on each of them. Rules are read from KeyNotesConfig.xml in the given folder,
 * and each element is matched against them. The keys and search strings of every match are merged
 * without repeats into semicolon-joined strings that seed the frmMain dialog. Parameters are
 * written only if the dialog closes with OK and a selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Autodesk.Revit.DB;

namespace PelreLia.Revit.BID.ExtentionsLC.KeyNotes
{
    public class KeyNoteMain
    {
        public static string GetKeyNotesPath(string path)
        {
            return Path.Combine(path, @"Lt_RevitKeynotes_Metric.txt");
        }

        public string GetKeyNotesConfigPath(string path)
        {
            return Path.Combine(path, @"KeyNotesConfig.xml");
        }

        public void ApplyKeyNote(List<Element> elements, string parameterName, string path)
        {
            var loader = new ConfigXMLLoader();

            var keyDataFile =loader.LoadXML( GetKeyNotesConfigPath(path));


            // Sets drop repeats when several elements match the same rule or share keys.
            var searchString = new HashSet<string>();
            var keyStrings = new HashSet<string>();

            foreach (var element in elements)
            {
                
                var keyData = KeyMatcher.Match(element, keyDataFile);

                if (keyData != null)
                {
                    var rst = keyData.Key.Split(';');
                    foreach (var s in rst)
                    {
                        keyStrings.Add(s);
                    }

                    // The search string is optional, but the key is always split, so a key with no
                    // ';' adds one entry.
                    if (!string.IsNullOrEmpty(keyData.SearcString))
                    {
                        var matchedStrings = keyData.SearcString.Split(';');
                        foreach (var s in matchedStrings)
                        {
                            searchString.Add(s);
                        }
                    }
                }
            }

            // searchStr is joined from the keys and keyStr from the search strings. With keys {A,
            // B}, searchStr becomes "A;B", in HashSet enumeration order.
            var searchStr = "";
            var keyStr = "";
            foreach (var s in keyStrings)
            {
                if (searchStr.Length>0)
                {
                    searchStr += @";";
                }
                searchStr = searchStr + s;
            }

            foreach (var s in searchString)
            {
                if (keyStr.Length > 0)
                {
                    keyStr += @";";
                }
                keyStr = keyStr + s;
            }


            var frm = new frmMain(searchStr, keyStr, path);

            // Modal call, so the selection below is read only after the dialog closes.
            frm.ShowDialog();

            var selectedKey = frm.GetSelectedKeyNote();

            if (selectedKey!=null && frm.DialogResult==System.Windows.Forms.DialogResult.OK)
            {
                foreach (var element in elements)
                {
                    var param = element.get_Parameter(parameterName);
                    // Elements without the parameter, or with a non-string or read-only one, are
                    // skipped without notice. Every other element gets the same key.
                    if (param!=null && param.StorageType==StorageType.String && !param.IsReadOnly)
                    {
                        param.Set(selectedKey.Key);
                    }
                }
            }

        }
    }
}
