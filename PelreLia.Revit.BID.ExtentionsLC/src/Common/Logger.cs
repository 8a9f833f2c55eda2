using System;
using System.Text;
using System.Windows;
using System.Windows.Forms;

using System.Data;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.ApplicationServices;

using Autodesk.Revit.Attributes;


using PelreLia.Revit.BID.ExtentionsLC.Common.Forms;

namespace PelreLia.Revit.BID.ExtentionsLC.Common
{
    /// <summary>
    /// Класс для простой публикации отладочной информации с возможным отображением элемента документа
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Имя колонки с текстом журнала 
        /// </summary>
        public static string ColumnName_LogData
        {
            get
           {
                return columnName_LogData;
            }
        }
        /// <summary>
        /// Имя колонки с массивом элементов 
        /// </summary>
        public static string ColumnName_ElementArray
        {
            get
           {
                return columnName_ElementArray;
            }
        }
        /// <summary>
        /// Имя колонки с элементом 
        /// </summary>
        public static string ColumnName_ElementObject
        {
            get
           {
               return columnName_ElementObject;
            }
        }
        /// <summary>
        /// Данные журнала
        /// </summary>
        private static DataTable data;
        /// <summary>
        /// Имя колонки с текстом журнала 
        /// </summary>
        private static string columnName_LogData = "LogData";
        /// <summary>
        /// Имя колонки с массивом элементов 
        /// </summary>
        private static string columnName_ElementArray = "ElementArray";
        /// <summary>
        /// Имя колонки с элементом 
        /// </summary>
        private static string columnName_ElementObject = "ElementObject";
        /// <summary>
        /// Реинициализация журнала
        /// </summary>
        public static void Init()
        {
            // Replaces any existing table and its rows. The new table has only the text column.
            try
            {
                data = new DataTable();
                data.Columns.Add(columnName_LogData);
            }
            catch (Exception eX)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" Init() ", eX);
            }
        }
        /// <summary>
        /// Проверка журнала на наличие записей
        /// </summary>
        /// <returns>В журнале есть записи?</returns>
        public static bool HasEntries()
        {
            bool result = true;
            try
            {
                // A missing table and an empty table both count as having no entries.
                if (data == null || (data != null && data.Rows.Count == 0))
                {
                    result = false;
                }
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Уничтожение журнала
        /// </summary>
        public static void Dispose()
        {
            try
            {
                if (data != null)
                {
                    data.Dispose();
                }
                data = null;
                // Forces a collection after the table is released. The next WriteLine builds a new
                // table.
                System.GC.Collect();
            }
            catch (Exception eX)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" Dispose() ", eX);
            }
        }
        /// <summary>
        /// Добавление записи в журнал
        /// Журнал автоматически создается если он под записи не создан - вызывать метод Init() не нужно
        /// </summary>
        /// <param name="text">Текст записи в журнал</param>
        public static void WriteLine(string text)
        {
            try
            {
                // A table created here has only the text column. A later write with an element
                // adds the column it needs.
                if (data == null)
                {
                    Init();
                }
                // Throws if the table has more columns than this one value can fill? No: missing
                // values are allowed, so with extra columns the element cells stay empty.
                data.Rows.Add(new object[] { text });
            }
            catch (Exception eX)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" WriteLine(string item) ", eX);
            }
        }
        /// <summary>
        /// Добавление записи в журнал
        /// Журнал автоматически создается если он под записи не создан - вызывать метод Init() не нужно
        /// </summary>
        /// <param name="text">Текст записи в журнал</param>
        /// <param name="elements">Элементы, относящиеся к данной записи</param>
        public static void WriteLine(string text, Element[] elements)
        {
            try
            {
                // The element-array column is added here if the table does not have it yet.
                if (data == null)
                {
                    data = new DataTable();
                    data.Columns.Add(columnName_LogData);
                    // Typed as Element[], so the row keeps the array object itself rather than its
                    // text.
                    data.Columns.Add(columnName_ElementArray, typeof(Element[]));
                }
                if (!data.Columns.Contains(columnName_ElementArray))
                {
                    data.Columns.Add(columnName_ElementArray, typeof(Element[]));
                }
                DataRow row = data.NewRow();
                row[columnName_LogData] = text;
                row[columnName_ElementArray] = (object)elements ?? DBNull.Value;
                data.Rows.Add(row);
            }
            catch (Exception eX)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine("  WriteLine(string text, Element[] elements)  ", eX);
            }
        }
        /// <summary>
        /// Добавление записи в журнал
        /// Журнал автоматически создается если он под записи не создан - вызывать метод Init() не нужно
        /// </summary>
        /// <param name="text">Текст записи в журнал</param>
        /// <param name="element">Элемент, относящийся к данной записи</param>
        public static void WriteLine(string text, Element element)
        {
            try
            {
                // The single-element column is added here if the table does not have it yet.
                if (data == null)
                {
                    data = new DataTable();
                    data.Columns.Add(columnName_LogData);
                    data.Columns.Add(columnName_ElementObject, typeof(Element));
                }
                if (!data.Columns.Contains(columnName_ElementObject))
                {
                    data.Columns.Add(columnName_ElementObject, typeof(Element));
                }
                DataRow row = data.NewRow();
                row[columnName_LogData] = text;
                row[columnName_ElementObject] = (object)element ?? DBNull.Value;
                data.Rows.Add(row);
            }
            catch (Exception eX)
            {
                // The logged label names the array overload even though this is the single-element
                // one.
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine("  WriteLine(string text, Element[] elements)  ", eX);
            }
        }
        /// <summary>
        /// Отображение содержимого журнала перед пользователем, с выбором записи и отображением элемента
        /// </summary>
        /// <param name="captionForm">Текст заголовка формы</param>
        /// <param name="showElementOnSelectionEventHandler">Обработчик события показывания элемента</param>
        public static void ShowLoggerWithElementSelection(string captionForm, EventHandler showElementOnSelectionEventHandler)
        {
           
            // The localized report caption is appended after a space to the caller's caption.
            captionForm = String.Concat(captionForm," " , Ac.Mui.Localization.GetString("globalCaptionReport"));
            try
            {
                // Nothing is shown when the log is missing or empty, so handlers are never
                // attached in that case.
                if (data != null)
                {
                    if (data.Rows.Count != 0)
                    {
                        // The bool array is passed only here, alongside the text column. Columns
                        // are filled to width and headers are hidden.
                        FormShowData fsd = new FormShowData(data.DefaultView, captionForm, DataGridViewSelectionMode.FullRowSelect, true, new bool[] { true, false });
                        fsd.dataGrid.ColumnHeadersVisible = false;
                        fsd.dataGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                        fsd.SetFormLocationByMouse = false;
                        fsd.StartPosition = FormStartPosition.CenterScreen;
                       
                        if (showElementOnSelectionEventHandler != null)
                        {
                            // The handler is attached to the grid's SelectionChanged, so it
                            // receives the grid as sender and reads the selected row itself.
                            fsd.dataGrid.SelectionChanged += showElementOnSelectionEventHandler;
                        }
                        // Modal: blocks until the dialog is closed.
                        fsd.ShowDialog();
                    }
                }
            }
            catch (Exception eX)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" Show(stri2ng captionForm) ", eX);
            }
        }
        /// <summary>
        /// Отображение содержимого журнала перед пользователем
        /// </summary>
        /// <param name="captionForm">Текст заголовка формы</param>
        public static void Show(string captionForm,EventHandler shownEventHandler = null, System.Windows.Forms.FormClosingEventHandler  formClosingEventHandler = null, EventHandler showElementOnSelectionEventHandler = null)
        {
            // Each non-null handler is attached before the modal dialog opens, so Shown fires on
            // this form.
            try
            {
                if (data != null)
                {
                    if (data.Rows.Count != 0)
                    {
                        FormShowData fsd = new FormShowData(data.DefaultView, captionForm, DataGridViewSelectionMode.FullRowSelect,true);
                        fsd.dataGrid.ColumnHeadersVisible = false;  
                        fsd.SetFormLocationByMouse = false;
                        fsd.StartPosition = FormStartPosition.CenterScreen;
                        
                        if (showElementOnSelectionEventHandler != null)
                        {
                            fsd.dataGrid.SelectionChanged += showElementOnSelectionEventHandler;
                        }
                        if (shownEventHandler != null)
                        {
                            fsd.Shown += shownEventHandler;
                        }
                        if (formClosingEventHandler!= null)
                        {
                            fsd.FormClosing += formClosingEventHandler;                             
                        }

                        fsd.ShowDialog();
                    }
                }                                 
            }
            catch (Exception eX)
            {
                PelreLia.Revit.BID.ExtentionsLC.Utilities.DebugUtilities.WriteLine(" Show(stri2ng captionForm) ", eX);
            }
        }
        /// <summary>
        /// Отображение содержимого журнала перед пользователем
        /// Заголовок формы используется каноничный
        /// </summary>
        public static void Show()
        {
            // Uses the localized report caption alone, without the suffix added by
            // ShowLoggerWithElementSelection.
            Show(Ac.Mui.Localization.GetString("globalCaptionReport"), null,null, null);
        }
        
    }
}
