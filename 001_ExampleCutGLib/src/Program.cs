using System;
using System.Windows.Forms;
using CutGLib;

namespace ExampleCutGLib {
    /// <summary>
    /// Runs the library once on a small sheet input and once on a small bar input and shows both.
    /// </summary>
    public static class Program {
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.Run(CreateForm());
        }

        public static MainForm CreateForm() {
            CutEngine sheet = new CutEngine();
            sheet.AddStock(1000, 500, 2);
            sheet.AddPart(400, 300, 2, true, "A");
            sheet.AddPart(300, 200, 3, true, "B");
            CutEngine linear = new CutEngine();
            linear.AddLinearStock(6000, 3);
            linear.AddLinearPart(2500, 2);
            linear.AddLinearPart(1100, 3);
            linear.AddLinearPart(700, 3);
            return new MainForm(sheet, sheet.Execute(), linear, linear.ExecuteLinear());
        }
    }
}
