using System.Drawing;
using System.Windows.Forms;
using CutGLib;

namespace ExampleCutGLib {
    /// <summary>
    /// Lists the layouts of a sheet run and a bar run by caption and paints the chosen one. A run
    /// that returned a message instead of a result shows that message above the list.
    /// </summary>
    public class MainForm : Form {
        public LayoutList fLayouts = new LayoutList();
        public Label fMessage = new Label();
        public ListBox fList = new ListBox();
        public Panel fCanvas = new Panel();

        public MainForm(CutEngine aSheet, string aSheetResult, CutEngine aLinear, string aLinearResult) {
            Text = "ExampleCutGLib";
            ClientSize = new Size(900, 500);
            fMessage.Dock = DockStyle.Top;
            fMessage.AutoSize = true;
            fMessage.Text = (aSheetResult + "\n" + aLinearResult).Trim();
            fMessage.Visible = fMessage.Text != "";
            fList.Dock = DockStyle.Left;
            fList.Width = 300;
            fCanvas.Dock = DockStyle.Fill;
            fCanvas.BackColor = Color.White;
            Controls.Add(fCanvas);
            Controls.Add(fList);
            Controls.Add(fMessage);

            if (aSheetResult == "")
                AddSheetLayouts(aSheet);
            if (aLinearResult == "")
                AddLinearLayouts(aLinear);
            for (int i = 0; i < fLayouts.Count; i++)
                fList.Items.Add(fLayouts[i].fCaption);

            fList.SelectedIndexChanged += delegate {
                fLayouts.CurrentLayout = fList.SelectedIndex;
                fCanvas.Invalidate();
            };
            fCanvas.Paint += delegate(object sender, PaintEventArgs e) {
                fLayouts.Draw(e.Graphics, fCanvas.ClientSize.Width - 1, fCanvas.ClientSize.Height - 1);
            };
            if (fLayouts.Count > 0)
                fList.SelectedIndex = 0;
        }

        private void AddSheetLayouts(CutEngine aEngine) {
            int first, count, stock;
            double w, h, x, y;
            bool active, rotated;
            for (int i = 0; i < aEngine.LayoutCount; i++) {
                aEngine.GetLayoutInfo(i, out first, out count);
                aEngine.GetStockInfo(first, out w, out h, out active);
                PartLayout layout = fLayouts.AddRectLayout(count, w, h);
                for (int k = 0; k < aEngine.GetPartCountOnStock(first); k++) {
                    aEngine.GetResultPart(aEngine.GetPartIndexOnStock(first, k), out stock, out w, out h, out x, out y, out rotated);
                    layout.AddRectPart(x, y, w, h, rotated);
                }
                for (int k = 0; k < aEngine.GetRemainingPartCountOnStock(first); k++) {
                    aEngine.GetRemainingPart(aEngine.GetRemainingPartIndexOnStock(first, k), out stock, out w, out h, out x, out y);
                    layout.AddRectWastePart(x, y, w, h);
                }
            }
        }

        private void AddLinearLayouts(CutEngine aEngine) {
            int first, count, stock;
            double length, x;
            bool active;
            for (int i = 0; i < aEngine.LayoutCount; i++) {
                aEngine.GetLayoutInfo(i, out first, out count);
                aEngine.GetLinearStockInfo(first, out length, out active);
                PartLayout layout = fLayouts.AddLinearLayout(count, length);
                for (int k = 0; k < aEngine.GetPartCountOnStock(first); k++) {
                    aEngine.GetResultLinearPart(aEngine.GetPartIndexOnStock(first, k), out stock, out length, out x);
                    layout.AddLinearPart(x, length);
                }
                for (int k = 0; k < aEngine.GetRemainingPartCountOnStock(first); k++) {
                    aEngine.GetRemainingLinearPart(aEngine.GetRemainingPartIndexOnStock(first, k), out stock, out length, out x);
                    layout.AddLinearWastePart(x, length);
                }
            }
        }
    }
}
