/*
 * Walks a form or user control and all of its nested child controls, turning off
 * UseCompatibleTextRendering on ButtonBase controls, labels, group boxes, checked list boxes and
 * property grids.
 */
using System.Windows.Forms;

namespace PelreLia.Gui
{
    public class GuiDisableCompatibleTextRendering
    {
        /// <summary>
        /// מבטל את האפישן יוסר-קמפטבל-טקסט-רנדרינג
        /// </summary>
        public static void Run(Form form)
        {
            RunRecursive(form);
        }

        public static void Run(UserControl userControl)
        {
            RunRecursive(userControl);
        }

        /// <summary>
        /// Depth-first: the control itself is changed only by the first branch its type matches,
        /// then every child is visited, so children of unmatched containers such as panels are
        /// still reached.
        /// </summary>
        private static void RunRecursive(Control ctrl)
        {
            if (ctrl is ButtonBase)
            {
                ButtonBase btn = (ButtonBase)ctrl;
                btn.UseCompatibleTextRendering = false;                
            }
            else if (ctrl is Label)
            {
                Label lbl = (Label)ctrl;
                lbl.UseCompatibleTextRendering = false;                
            }
            else if (ctrl is GroupBox)
            {
                GroupBox gb = (GroupBox)ctrl;
                gb.UseCompatibleTextRendering = false;               
            }
            else if (ctrl is System.Windows.Forms.CheckedListBox)
            {
                System.Windows.Forms.CheckedListBox clb = (System.Windows.Forms.CheckedListBox)ctrl;
                clb.UseCompatibleTextRendering = false;
            }
            else if (ctrl is PropertyGrid)
            {
                PropertyGrid pg = (PropertyGrid)ctrl;
                pg.UseCompatibleTextRendering = false;
            }




            foreach (Control chCtrl in ctrl.Controls)
            {
                RunRecursive(chCtrl);
            }
        }
    }
}
