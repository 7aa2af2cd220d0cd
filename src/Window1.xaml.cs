/*
 * Draws a sine wave and a caption onto canvas1 and exports that canvas as a 300 dpi bitmap, either
 * to a JPEG file or to the clipboard. When the window loads, it grows by the gap between canvas1's
 * declared size and viewbox1's rendered size, so the graph first appears at its own scale. That
 * adjusted size is stored so the Normal menu item can restore it. Both export paths go through
 * MakeBitmap, which briefly removes the canvas's layout transform and margin while it renders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Win32;


namespace ResizableGraphInWPF
{
    public partial class Window1 : Window
    {
        /// <summary>
        /// Window size after the load-time adjustment, read back by menuNormal_Click. The value is
        /// zero until window1_Loaded has run.
        /// </summary>
        private double originalWidth;
        private double originalHeight;

        public Window1()
        {
            InitializeComponent();
        }

        private static void DrawDot(Panel p, double x, double y, double diameter, Brush brush)
        {
            // draw a blob
            // 
            //the dot (a small ellipse)
            Ellipse e = new Ellipse();
            e.Fill = brush;
            e.Height = diameter;
            e.Width = diameter;
            // Offsetting by half the diameter puts the dot's centre at (x, y); for example x = 10
            // with diameter 4 places the left edge at 8.
            Canvas.SetLeft(e, x - .5 * diameter);
            Canvas.SetTop(e, y - .5 * diameter);
            p.Children.Add(e);
        }

        private static void DrawLine(Panel p, double x1, double y1, double x2, double y2, Brush brush, double width)
        {
            // draw a line
            // 
            Line l = new Line();
            l.Stroke = brush;
            l.StrokeThickness = width;
            l.X1 = x1;
            l.Y1 = y1;
            l.X2 = x2;
            l.Y2 = y2;
            p.Children.Add(l);
        }

        private static void DrawPolyline(Panel p, double[] x, double[] y, Brush brush, double width)
        {
            // draw a line through points given by matching array indices
            // 
            Polyline l = new Polyline();
            l.Stroke = brush;
            l.StrokeThickness = width;
            // The check runs before any point is added, so mismatched arrays throw without adding
            // a partial polyline to the panel.
            if (x.Length != y.Length) throw new ArgumentException("X and Y arrays are not the same length");
            for (int i = 0; i < x.Count(); i++)
            {
                l.Points.Add(new Point(x[i], y[i]));
            }
            p.Children.Add(l);
        }

        private static void DrawText(Panel p, double x, double y, string s)
        {
            // draw a text label
            // 
            TextBlock t = new TextBlock();
            t.Text = s;
            t.Foreground = Brushes.Brown;
            // (x, y) is the top-left corner of the text block, not its baseline.
            Canvas.SetLeft(t, x);
            Canvas.SetTop(t, y);
            t.FontFamily = new FontFamily("Tahoma");
            t.FontSize = 15;
            p.Children.Add(t);
        }

        private static void SaveAsJpeg(Panel c, double dpi, string filename)
        {
            // save the canvas
            using (FileStream fs = new FileStream(filename, FileMode.Create))
            {
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.QualityLevel = 90;
                encoder.Frames.Add(BitmapFrame.Create(MakeBitmap(c, dpi)));
                encoder.Save(fs);
            }
        }

        private static void CopyCanvasToClipboard(Panel c, double dpi)
        {
            DataObject d = new DataObject();
            d.SetData(DataFormats.Bitmap, MakeBitmap(c, dpi), true);
            // Passing true keeps the bitmap on the clipboard after the application exits.
            Clipboard.SetDataObject(d, true);
        }

        private static RenderTargetBitmap MakeBitmap(Panel c, double dpi)
        {
            // make bitmaps

            // turn off LayoutTransform if in use
            var transform = c.LayoutTransform;  // save the LayoutTransform for restoring later
            // With the transform in place, the rendered content would be scaled or moved relative
            // to the bitmap's own size.
            c.LayoutTransform = null;

            var margin = c.Margin; // save the Margin (e.g. centering a Viewbox within its container) for restoring later
            // Left and top are cleared so the content starts at the bitmap's origin, and the right
            // and bottom keep only the difference. A margin of (20,10,20,10) becomes (0,0,0,0).
            c.Margin = new Thickness(0, 0, margin.Right - margin.Left, margin.Bottom - margin.Top);    // flip the margin (center things within the viewbox)

            // ActualWidth and ActualHeight come from the last layout pass, so the canvas must have
            // been laid out before this runs.
            var size = new System.Windows.Size(c.ActualWidth, c.ActualHeight);   // measure the required size
            c.Measure(size);
            c.Arrange(new Rect(size));    // arrange it on screen

            // Sizes in device-independent units (1/96 inch) are scaled by dpi/96 and truncated; a
            // width of 500 at 300 dpi gives 1562 pixels.
            var rtb = new RenderTargetBitmap((int)(size.Width * dpi / 96.0),
                                                   (int)(size.Height * dpi / 96.0),
                                                   dpi,
                                                   dpi,
                                                   System.Windows.Media.PixelFormats.Default);
            rtb.Render(c); // render the control into the bitmap

            c.LayoutTransform = transform;  // restore the LayoutTransform if one was in effect
            c.Margin = margin; // Put the Margins back.

            return rtb;
        }

        private void window1_Loaded(object sender, RoutedEventArgs e)
        {
            // make it the right size
            this.Width += (canvas1.Width - viewbox1.ActualWidth);
            this.Height += (canvas1.Height - viewbox1.ActualHeight);
            originalWidth = this.Width;
            originalHeight = this.Height;

            DrawTheGraph();
        }

        private void DrawTheGraph()
        {
            // delete it all and draw it when form starts
            //
            canvas1.Children.Clear();

            // the sine wave
            List<double> x = new List<double>();
            List<double> y = new List<double>();
            // t runs from 0 to just under 15 in steps of 0.05, giving roughly 300 points, or about
            // 2.4 periods of the sine.
            for (double t = 0; t < 15.0; t += .05)
            {
                x.Add(t * canvas1.Width / 15);
                // 1.25 + sin(t) ranges from 0.25 to 2.25, which after dividing by 2.5 covers 10%
                // to 90% of the height. Because canvas y grows downward, the wave is drawn upside
                // down compared with the usual plot.
                y.Add((1.25 + Math.Sin(t)) * canvas1.Height / 2.5);
            } // t
            DrawPolyline(canvas1, x.ToArray(), y.ToArray(), Brushes.Red, 4);
            DrawText(canvas1, 10, 10, "A sine wave");
        }

        private void menuSave_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.FileName = "test.jpg";   // Default file name
            saveDialog.Filter = "JPEG files|*.jpg";
            // ShowDialog returns a nullable bool, so a cancelled or closed dialog counts as false
            // and nothing is saved.
            if (saveDialog.ShowDialog() != true) return;


            SaveAsJpeg(canvas1, 300, saveDialog.FileName);
        }

        private void menuCopy_Click(object sender, RoutedEventArgs e)
        {
            CopyCanvasToClipboard(canvas1, 300);
        }

        private void menuNormal_Click(object sender, RoutedEventArgs e)
        {
            this.Width = originalWidth;
            this.Height = originalHeight;
            // Forces the new size to be laid out immediately instead of on the next layout pass.
            this.UpdateLayout();

        }

        private void menuClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
