using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace PelreLia.Revit.BID.ExtentionsLC.Common.StorageClasses
{
    //класс используется при дополнительном выборе в меню панели Модификация2
    public class RelatedElementsList
    {
        /// <summary>
        /// The main element is set once by the constructor, and nothing here changes it afterwards.
        /// </summary>
        public Element MainElement;   //элемент выбранный в основном диалоге
        public List<Element> RelatedElements;  //дополнительно выбранные елементы
        public object AdditionalObject;        //Объект, который передается из меню в процесс обработки                                               
        public RelatedElementsList(Element mainElement)
        {
            MainElement = mainElement;
            // Start with an empty list, so AddRelatedElement works without a null check.
            RelatedElements = new List<Element>();
        }

        /// <summary>
        /// Duplicates and nulls are added as given.
        /// </summary>
        public void AddRelatedElement(Element element)
        {
            RelatedElements.Add(element);
        }
    }
}
