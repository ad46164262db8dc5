/*
 * Draws a 1-pixel light-gray grid over a ListView whose View is a GridView. It puts a horizontal
 * line at the bottom of each generated, visible row and a vertical line at the right edge of each
 * column, spanning the drawn rows. The lines go into Line_Drawing, which backs the brush of
 * Line_Layer, a Border added as a visual child after the decorator's own child so it renders on
 * top. On every LayoutUpdated the drawing is rebuilt from the current positions of the viewport,
 * the rows and the first row's cells, so it follows scrolling and column changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace SMC_WPF
{
    /// <summary>
    /// Draws a thin line under each row of the ListView it holds and at the right edge of each
    /// GridView column, over the list.
    /// </summary>
    public class GridLineDecorator : Decorator
    {
        private DrawingGroup Line_Drawing = new DrawingGroup();
        private Border Line_Layer = new Border();
        private Pen Line_Pen = new Pen(Brushes.LightGray, 1);

        /// <summary>
        /// Size of the rows' area that lies inside the viewport after the last redraw; an empty
        /// Size when no lines were drawn.
        /// </summary>
        public Size Grid_Line_size { get; private set; }

        public GridLineDecorator()
        {
            // A frozen pen cannot change, so the drawing can reuse it on every pass without
            // tracking changes.
            Line_Pen.Freeze();
            // The lines lie on a layer above the list that takes no mouse input. Redrawing
            // Line_Drawing changes the layer's brush in place, which asks for no new layout.
            Line_Layer.IsHitTestVisible = false;
            Line_Layer.Background = new DrawingBrush(Line_Drawing);
            // Registering the layer is not enough on its own: VisualChildrenCount and
            // GetVisualChild below must report it too, or WPF never renders it.
            AddVisualChild(Line_Layer);
            LayoutUpdated += new EventHandler(GridLineDecorator_LayoutUpdated);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Size _size = base.ArrangeOverride(arrangeSize);
            // The layer gets the arranged child's size from the decorator's origin, so the layer
            // and the list share coordinates.
            Line_Layer.Arrange(new Rect(_size));
            return _size;
        }

        protected override int VisualChildrenCount
        {
            // The layer is counted after the base's child, so it comes last and draws over the
            // list.
            get { return base.VisualChildrenCount + 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index < base.VisualChildrenCount)
            {
                return base.GetVisualChild(index);
            }
            return Line_Layer;
        }

        private void GridLineDecorator_LayoutUpdated(object sender, EventArgs e)
        {
            // Open clears the old content, and the new content is committed when dc is disposed,
            // so each early return below leaves only the clear rectangle and no lines.
            using (DrawingContext dc = Line_Drawing.Open())
            {
                // Reset first so every early return reports a zero size.
                Grid_Line_size = new Size();
                // A clear rectangle over the whole layer keeps the drawing at the layer's scale.
                dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
                ListView _list = Child as ListView;
                if (_list == null || !(_list.View is GridView))
                {
                    return;
                }
                // The rows show in the ScrollContentPresenter that holds the ItemsPresenter; the
                // GridView's header has one of its own.
                DependencyObject _rows = Find_Child<ItemsPresenter>(_list);
                while (_rows != null && !(_rows is ScrollContentPresenter))
                {
                    _rows = VisualTreeHelper.GetParent(_rows);
                }
                ScrollContentPresenter _view = _rows as ScrollContentPresenter;
                if (_view == null)
                {
                    return;
                }
                // Viewport bounds in this decorator's coordinates; rows are tested against them
                // and lines are clipped to them.
                Rect _clip = _view.TransformToAncestor(this).TransformBounds(new Rect(_view.RenderSize));
                Rect _area = Rect.Empty;
                Double _left = Double.NaN;
                // The clip hides any part of a line outside the viewport, such as under the
                // header. It is pushed only after both early returns, so the Pop below always
                // matches it.
                dc.PushClip(new RectangleGeometry(_clip));
                for (int i = 0; i < _list.Items.Count; i++)
                {
                    // Items with no generated container, such as ones virtualized out of view,
                    // give null and are skipped.
                    ListViewItem _item = _list.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                    // TransformToAncestor throws when the item is not under this decorator, hence
                    // the IsDescendantOf test.
                    if (_item == null || !_item.IsVisible || !_item.IsDescendantOf(this))
                    {
                        continue;
                    }
                    Rect _row = _item.TransformToAncestor(this).TransformBounds(new Rect(_item.RenderSize));
                    if (!_row.IntersectsWith(_clip))
                    {
                        continue;
                    }
                    // Flooring and then subtracting 0.5 centers the 1-pixel pen on a pixel row: a
                    // row ending at 24.7 gets y 23.5, whose line fills exactly the pixels from 23
                    // to 24.
                    Double _y = Math.Floor(_row.Bottom) - 0.5;
                    dc.DrawLine(Line_Pen, new Point(_row.Left, _y), new Point(_row.Right, _y));
                    _area.Union(_row);
                    // The columns start where the first row's cells start.
                    GridViewRowPresenter _cells = Double.IsNaN(_left) ? Find_Child<GridViewRowPresenter>(_item) : null;
                    if (_cells != null)
                    {
                        _left = _cells.TransformToAncestor(this).Transform(new Point()).X;
                    }
                }
                if (!_area.IsEmpty)
                {
                    // If no cells were found, the columns are measured from the rows' left edge.
                    Double _x = Double.IsNaN(_left) ? _area.Left : _left;
                    foreach (GridViewColumn _col in ((GridView)_list.View).Columns)
                    {
                        // Widths accumulate: with _left at 2 and columns 100 and 50 wide, the
                        // lines fall at 101.5 and 151.5.
                        _x += _col.ActualWidth;
                        Double _line_x = Math.Floor(_x) - 0.5;
                        dc.DrawLine(Line_Pen, new Point(_line_x, _area.Top), new Point(_line_x, _area.Bottom));
                    }
                    // The vertical lines span every drawn row; Intersect trims the reported size
                    // to the part inside the viewport.
                    _area.Intersect(_clip);
                    Grid_Line_size = _area.Size;
                }
                dc.Pop();
            }
        }

        /// <summary>
        /// Depth-first search: each child is checked, then its own subtree, before the next
        /// sibling. It returns the first match, or null if there is none.
        /// </summary>
        private static T Find_Child<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject _child = VisualTreeHelper.GetChild(parent, i);
                T _found = _child as T ?? Find_Child<T>(_child);
                if (_found != null)
                {
                    return _found;
                }
            }
            return null;
        }
    }
}
