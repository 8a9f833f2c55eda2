/*
 * Wraps the Progress window so commands can show a status text titled with the component display
 * name, and switch it to an indeterminate bar. Show hides any earlier window first, and ShowByCode
 * looks the text up by message code before calling Show. Errors are written to the debug log and
 * never thrown.
 */
using System;
using Ac.Gui.Forms;
using Ac.Mui;
using Autodesk;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Gui;
using PelreLia.Revit.BID.ExtentionsLC.Common;

// ReSharper disable once CheckNamespace
namespace PelreLia.Revit.BID.ExtentionsLC.Utilities
{
    /// <summary>
    /// Класс для работы с ProgressForm
    /// </summary>
    public class ProgressUtilities
    {
        /// <summary>
        /// Метод для высвечивания окна Process
        /// </summary>
        /// <param name="statusText"></param>
        public static void Show(string statusText)
        {
            //убираем процесс, если  он есть
            try
            {
                // Hiding can fail when no window is open; that failure is ignored.
                Progress.Hide();
            }
            catch
            {
            }
            try
            {
                //имя команды
                var commandName = ConfigAppDomain.GetComponentDisplayName();

                //показываем окно прогресса
                Progress.Show(commandName, true);
                //Состояние прогресса
                Progress.SetStatus(statusText);

            }
            catch (Exception ex)
            {
                //exception
                DebugUtilities.WriteLine(" Show(string statusText)  ", ex);
            }
        }

        public static void ShowByCode(string statusTextCode)
        {
            try
            {
                var statusText = Utilities.GetMessageText(statusTextCode);
                Show(statusText);
            }
            catch (Exception ex)
            {
                //exception
                DebugUtilities.WriteLine(" Show()  ", ex);
            }
        }

        public static void SetProgressMargue()
        {

            try
            {
                //begin progress 
                Progress.ProgressMargue();
                // Clears the comment and hides Cancel, so the user cannot cancel the marquee
                // stage.
                Progress.SetComment("");
                Progress.HideCancelButton();
            }
            catch (Exception ex)
            {
                //exception
                DebugUtilities.WriteLine(" SetProgressMargue()  ", ex);
            }
        }
    }
}
