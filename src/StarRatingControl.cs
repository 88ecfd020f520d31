/*
 * Draws a row of StarCount stars and turns mouse positions into a rating. StarSize fits the stars
 * into the control after margins and spacing, and StarAt and StarPoints share that geometry: one
 * maps an x coordinate to a star number, the other builds each star's outline. Mouse moves set
 * hoverStars, a click copies the star under the mouse into selectedStars, and leaving clears the
 * hover. Each of these invalidates the control, so OnPaint fills the leading stars in the colour
 * of whichever count is showing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FreeApkDownloader
{
    /// <summary>
    /// A row of five-pointed stars: those up to the one under the mouse fill with HoverColor, and
    /// a click selects up to that star, shown in SelectedColor once the mouse has left.
    /// </summary>
    public class StarRatingControl : Control
    {
        public int TopMargin { get; set; }
        public int BottomMargin { get; set; }
        public int LeftMargin { get; set; }
        public int RightMargin { get; set; }
        public int StarCount { get; set; } = 5;
        public int StarSpacing { get; set; }
        public Color OutlineColor { get; set; } = Color.Black;
        public int OutlineThickness { get; set; } = 1;
        public Color HoverColor { get; set; } = Color.Yellow;
        public Color SelectedColor { get; set; } = Color.Orange;

        private int hoverStars = 0;
        private int selectedStars = 0;

        public StarRatingControl()
        {
            // ResizeRedraw repaints everything on a resize, since the size and place of every star
            // depend on the control's size.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        private int StarSize
        {
            get
            {
                int height = this.Height - this.TopMargin - this.BottomMargin;
                int width = (this.Width - this.LeftMargin - this.RightMargin - this.StarSpacing * (this.StarCount - 1)) / this.StarCount;
                // Takes the smaller of the free height and one star's share of the free width, at
                // least 1. At 90 by 13 with margins of 2 and spacing 8, a height of 9 and a width
                // of (86 - 32) / 5 = 10 give 9.
                return Math.Max(1, Math.Min(height, width));
            }
        }

        /// <summary>
        /// The number of the star (from 1) under x, or 0 where x is on no star.
        /// </summary>
        private int StarAt(int x)
        {
            int offset = x - this.LeftMargin;
            int size = this.StarSize;
            int star = offset / (size + this.StarSpacing);
            // The offset is tested on its own because integer division truncates toward zero, so
            // an x just left of the margin would give star 0; a remainder above size falls in a
            // gap. With pitch 17 and size 9, x 40 gives offset 38, star 2 and remainder 4, so star
            // 3.
            if (offset < 0 || star >= this.StarCount || offset % (size + this.StarSpacing) > size)
                return 0;
            return star + 1;
        }

        private PointF[] StarPoints(int index)
        {
            int size = this.StarSize;
            float radius = size / 2f;
            float centerX = this.LeftMargin + index * (size + this.StarSpacing) + radius;
            float centerY = this.TopMargin + radius;
            PointF[] points = new PointF[10];
            for (int i = 0; i < 10; i++)
            {
                // Ten vertices 36 degrees apart, starting straight up, alternating the outer
                // radius and an inner radius of 0.4 times it.
                double angle = Math.PI * i / 5 - Math.PI / 2;
                float r = i % 2 == 0 ? radius : radius * 0.4f;
                points[i] = new PointF(centerX + (float)(r * Math.Cos(angle)), centerY + (float)(r * Math.Sin(angle)));
            }
            return points;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // While the mouse is over a star, the hover count shows in HoverColor; otherwise the
            // selection shows in SelectedColor.
            int filled = this.hoverStars > 0 ? this.hoverStars : this.selectedStars;
            using (Brush fill = new SolidBrush(this.hoverStars > 0 ? this.HoverColor : this.SelectedColor))
            using (Pen outline = new Pen(this.OutlineColor, this.OutlineThickness))
            {
                for (int i = 0; i < this.StarCount; i++)
                {
                    PointF[] star = this.StarPoints(i);
                    if (i < filled)
                        e.Graphics.FillPolygon(fill, star);
                    e.Graphics.DrawPolygon(outline, star);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.hoverStars = this.StarAt(e.X);
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.hoverStars = 0;
            this.Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int star = this.StarAt(e.X);
            // A click in a gap or past the last star leaves the selection unchanged.
            if (star > 0)
                this.selectedStars = star;
            this.Invalidate();
        }
    }
}
