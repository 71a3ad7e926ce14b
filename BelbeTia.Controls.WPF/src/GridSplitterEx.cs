/*
 * Extends GridSplitter so that the row or column on either side can be collapsed to its minimum
 * length and later restored, the elements on both sides can be swapped, and one side can keep a
 * fixed pixel size. Commands, public methods and the CollapsedDirection property all reach
 * CollapseInternal, which saves the lengths before the first collapse and then writes new ones.
 * Mouse and keyboard drags pass through OnStartDrag and OnStopDrag, which turn both lengths into
 * star values and afterwards apply FixedDirection. CollapsedDirection is recomputed from the
 * lengths after each change, under a flag that stops its callback from collapsing again. The
 * logical parent must be a Grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace BelbeTia.Controls.WPF
{
    public class GridSplitterEx : GridSplitter
    {
        /// <summary>
        /// Length of the next element to restore after a collapse
        /// </summary>
        private GridLength _restoreNext;
        /// <summary>
        /// Length of the previous element to restore after a collapse
        /// </summary>
        private GridLength _restorePrevious;
        /// <summary>
        /// Length of the next element at Start of Drag
        /// </summary>
        private GridLength _dragStartNext;
        /// <summary>
        /// Length of the previous element at Start of Drag
        /// </summary>
        private GridLength _dragStartPrevious;

        /// <summary>
        /// If keyboard dragging is in progress
        /// </summary>
        private bool _keyboardDragging = false;

        /// <summary>
        /// Handles ToggleCollapseCommand. The parameter is compared case-insensitively with
        /// "previous" and "next"; any other value, or a parameter that is not a string, does
        /// nothing.
        /// </summary>
        public void ExecutedToggleCollapseCommand (object sender, ExecutedRoutedEventArgs e)
        {
            string direction = e.Parameter as string;
            if(direction != null)
            {
                direction = direction.ToLower();
                if(direction == "previous")
                {
                    ToggleCollapse(GridSplitterExDirection.Previous);
                }
                else if(direction == "next")
                {
                    ToggleCollapse(GridSplitterExDirection.Next);
                }
            }
        }
        
        public void ExecutedSwapElementsCommand (object sender, ExecutedRoutedEventArgs e)
        {
            SwapElements();
        }
        
        /// <summary>
        /// Tells which side is collapsed, as last computed from the definition lengths. Setting it
        /// from outside, for example through a binding, collapses or restores through
        /// OnCollapsedDirectionChanged.
        /// </summary>
        public GridSplitterExDirection CollapsedDirection
        {
            get { return (GridSplitterExDirection)GetValue(CollapsedDirectionProperty); }
            set { SetValue(CollapsedDirectionProperty, value); }
        }
        /// <summary>
        /// Journal keeps the value in the navigation journal. The callback turns each outside
        /// change into a collapse from the old value to the new one.
        /// </summary>
        public static readonly DependencyProperty CollapsedDirectionProperty =
            DependencyProperty.Register("CollapsedDirection", typeof(GridSplitterExDirection), typeof(GridSplitterEx), new FrameworkPropertyMetadata(GridSplitterExDirection.None, FrameworkPropertyMetadataOptions.Journal, new PropertyChangedCallback(OnCollapsedDirectionChanged)));
        private static void OnCollapsedDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridSplitterEx splitter = (GridSplitterEx)d;
            // Skips changes made by SetCollapsedDirection, because those only report the state the
            // lengths already have.
            if(!splitter._internalSetCollapseDirection)
            {
                splitter.CollapseInternal((GridSplitterExDirection)e.OldValue, (GridSplitterExDirection)e.NewValue);
            }
        }
        
        /// <summary>
        /// Flag indicating a collapse direction change is triggered internally.<br/>
        /// DP callback must ignore internal change
        /// </summary>
        private bool _internalSetCollapseDirection = false;
        /// <summary>
        /// Set CollapsedDirection property
        /// </summary>
        private void SetCollapsedDirection()
        {
            // The flag must be set before the assignment, because setting the property runs the
            // change callback at once, and without the flag that callback would call
            // CollapseInternal again.
            _internalSetCollapseDirection = true;
            CollapsedDirection = CalcCollapsedDirection();
            _internalSetCollapseDirection = false;
        }
        
        /// <summary>
        /// Cale CollapsedDirection without changing CollapsedDirection property
        /// </summary>
        private GridSplitterExDirection CalcCollapsedDirection ()
        {
            DefinitionBase previous, next;
            GetGridDefinitions(out previous, out next);

            GridLength lengthPrevious = GetDefinitionLength(previous);
            GridLength lengthNext = GetDefinitionLength(next);
            
            // Each side is tested by comparing its length's Value with its minimum, whatever the
            // unit. Previous is tested first, so when both sides sit at their minimum, Previous is
            // reported. Example: a MinWidth of 0 and a previous Width of 0 pixels give Previous.
            if (lengthPrevious.Value == GetDefinitionMinLength(previous))
            {
                return GridSplitterExDirection.Previous;
            }
            else if (lengthNext.Value == GetDefinitionMinLength(next))
            {
                return GridSplitterExDirection.Next;
            }
            else
            {
                return GridSplitterExDirection.None;
            }
        }

        /// <summary>
        /// Names the side that keeps its length in pixels after a load or a drag, while the other
        /// side takes the remaining space as a star length. None keeps both sides as star lengths.
        /// </summary>
        public GridSplitterExDirection FixedDirection
        {
            get { return (GridSplitterExDirection)GetValue(FixedDirectionProperty); }
            set { SetValue(FixedDirectionProperty, value); }
        }
        private static DependencyProperty FixedDirectionProperty =
            DependencyProperty.Register("FixedDirection", typeof(GridSplitterExDirection), typeof(GridSplitterEx), new FrameworkPropertyMetadata(GridSplitterExDirection.None));

        /// <summary>
        /// Both routed commands are bound in the constructor. ToggleCollapseCommand takes
        /// "Previous" or "Next" as its parameter.
        /// </summary>
        public static RoutedCommand ToggleCollapseCommand = new RoutedCommand();
        public static RoutedCommand SwapElementsCommand = new RoutedCommand();

        private readonly GridLength CollapsedLength = new GridLength(0, GridUnitType.Star);

        /// <summary>
        /// Binds both commands on the splitter itself, so they run when routed to or through this
        /// element.
        /// </summary>
        public GridSplitterEx()
        {
            Loaded += new RoutedEventHandler(OnLoaded);
            DragDelta += new DragDeltaEventHandler(OnDragDelta);

            CommandBinding toggleCollapseBinding = new CommandBinding(ToggleCollapseCommand, ExecutedToggleCollapseCommand);
            CommandBindings.Add(toggleCollapseBinding);
            CommandBinding swapElementsBinding = new CommandBinding(SwapElementsCommand, ExecutedSwapElementsCommand);
            CommandBindings.Add(swapElementsBinding);

        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            bool dragKey = (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right);
            // Only the first arrow key of a press starts a drag. Repeated KeyDown events from a
            // held key therefore keep the lengths captured before the first move.
            if(dragKey && !_keyboardDragging)
            {
                OnStartDrag();
                _keyboardDragging = true;
            }

            base.OnKeyDown(e);

            // The direction is recomputed after base.OnKeyDown has moved the splitter, so a step
            // onto the minimum is reported at once.
            if(dragKey)
            {
                SetCollapsedDirection();
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            bool dragKey = (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right);
            // Releasing an arrow key ends the drag. OnStopDrag may rewrite the lengths through
            // FixedDirection, so the direction is computed again afterwards.
            if(dragKey && _keyboardDragging)
            {
                OnStopDrag();
                _keyboardDragging = false;
                SetCollapsedDirection();
            }

        }

        public void SwapElements()
        {
            int splitterIndex;
            int previousIndex;
            int nextIndex;
            GetGridIndexes(out splitterIndex, out previousIndex, out nextIndex);
            Grid parent = GetGrid();
            // The number of definitions along the resize direction, used to check that both
            // neighbour indexes exist before swapping.
            int items = GetEffectiveResizeDirection() == GridResizeDirection.Columns ? parent.ColumnDefinitions.Count : parent.RowDefinitions.Count;
            if (parent != null && previousIndex >= 0 && nextIndex < items)
            {
                SwapElementsInternal(parent, previousIndex, nextIndex);
            }
        }

        /// <summary>
        /// Swap element with previousIndex and element with nextIndex in parent grid
        /// </summary>
        /// <param name="parent">parent grid containing elements</param>
        /// <param name="previousIndex">index of previous element</param>
        /// <param name="nextIndex">index of next element</param>
        private void SwapElementsInternal(Grid parent, int previousIndex, int nextIndex)
        {
            // Only the children's attached Grid.Column or Grid.Row changes; the definitions keep
            // their sizes, so the content trades places while the two sizes stay put. Example:
            // with a splitter in column 1 and PreviousAndNext, column 0's children move to column
            // 2 and column 2's children move to column 0. The splitter itself is skipped, so it
            // keeps its index.
            foreach (UIElement element in parent.Children)
            {
                if (element != this)
                {
                    int index = GetElementGridIndex(element);
                    if (index == previousIndex)
                    {
                        SetElementGridIndex(element, nextIndex);
                    }
                    else if (index == nextIndex)
                    {
                        SetElementGridIndex(element, previousIndex);
                    }
                }
            }
        }
        
        /// <summary>
        /// Collapses the given side starting from the current state; passing None restores instead.
        /// </summary>
        public void Collapse(GridSplitterExDirection direction)
        {
            CollapseInternal(CollapsedDirection, direction);
        }
        
        private void CollapseInternal(GridSplitterExDirection current, GridSplitterExDirection to)
        {
            // Asking for the state already reported does nothing, so the lengths are not saved
            // twice.
            if(to == current)
            {
                return;
            }
            // Lengths are saved only when leaving the uncollapsed state. Switching straight from
            // Previous to Next keeps the sizes saved before the first collapse, and those are what
            // a restore returns to.
            if(current == GridSplitterExDirection.None)
            {
                SaveRestorePositions();

            }
            DefinitionBase previous, next;
            GetGridDefinitions(out previous, out next);

            if (to == GridSplitterExDirection.Previous)
            {
                // The collapsed side gets its minimum as a pixel length and the other side gets
                // 1*, so the other side takes all the remaining space.
                SetDefinitionLength(previous, new GridLength(GetDefinitionMinLength(previous), GridUnitType.Pixel));
                SetDefinitionLength(next, new GridLength(1, GridUnitType.Star));
            }
            else if (to == GridSplitterExDirection.Next)
            {
                SetDefinitionLength(previous, new GridLength(1, GridUnitType.Star));
                SetDefinitionLength(next, new GridLength(GetDefinitionMinLength(next), GridUnitType.Pixel));
            }
            else if (to == GridSplitterExDirection.None)
            {
                RestoreInternal(current);
            }
            // The reported direction comes from the lengths just written, not from the requested
            // value.
            SetCollapsedDirection();
        }

        public void Restore()
        {
            RestoreInternal(CollapsedDirection);
        }
        
        private void RestoreInternal(GridSplitterExDirection current)
        {
            // With no collapse there are no saved lengths to return to, so nothing changes.
            if(current != GridSplitterExDirection.None)
            {
                RestoreRestorePositions();
                SetCollapsedDirection();
            }
        }

        /// <summary>
        /// Asking for the side that is already collapsed restores it. Asking for the other side
        /// collapses that side instead. None never changes anything.
        /// </summary>
        public void ToggleCollapse(GridSplitterExDirection direction)
        {
            if(direction == CollapsedDirection && direction != GridSplitterExDirection.None)
            {
                Restore();
            }
            else
            {
                if(direction == GridSplitterExDirection.Previous)
                {
                    Collapse(GridSplitterExDirection.Previous);
                }
                else if (direction == GridSplitterExDirection.Next)
                {
                    Collapse(GridSplitterExDirection.Next);
                }
            }
        }

        /// <summary>
        /// Turns both neighbour lengths into star values equal to their measured pixel sizes, so
        /// the proportions are kept as the grid resizes; for example, 200 and 100 pixels become
        /// 200* and 100*. FixedDirection is then applied and the collapse state is read.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DefinitionBase previous, next;
            GetGridDefinitions(out previous, out next);
            SetDefinitionLength(previous, new GridLength(GetDefinitionActualLength(previous), GridUnitType.Star));
            SetDefinitionLength(next, new GridLength(GetDefinitionActualLength(next), GridUnitType.Star));
            SetFixedAfterMove();
            SetCollapsedDirection();
        }

        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Keeps CollapsedDirection current while a mouse drag moves the splitter.
            SetCollapsedDirection();
        }
        
        protected override void OnDraggingChanged(DependencyPropertyChangedEventArgs e)
        {
            // Mouse drags start and end with Thumb.IsDragging; keyboard drags go through OnKeyDown
            // and OnKeyUp instead.
            if(e.Property == Thumb.IsDraggingProperty)
            {
                bool isDragging = e.NewValue is bool && (bool)e.NewValue;
                if(isDragging)
                {
                    OnStartDrag();
                }
                else
                {
                    OnStopDrag();
                }
            }
            base.OnDraggingChanged(e);
        }

        /// <summary>
        /// Records the lengths as they were before the drag. It then sets both to star values equal
        /// to their measured sizes, so the base splitter moves between proportional lengths.
        /// </summary>
        private void OnStartDrag()
        {
            DefinitionBase previous, next;
            GetGridDefinitions(out previous, out next);
            if (CollapsedDirection == GridSplitterExDirection.None)
            {
                _dragStartPrevious = GetDefinitionLength(previous);
                _dragStartNext = GetDefinitionLength(next);
            }
            else
            {
                // When a drag starts from a collapsed state, the saved restore lengths count as
                // the start. The sizes from before the collapse therefore survive a drag that ends
                // collapsed again.
                _dragStartPrevious = _restorePrevious;
                _dragStartNext = _restoreNext;
            }
            SetDefinitionLength(previous, new GridLength(GetDefinitionActualLength(previous), GridUnitType.Star));
            SetDefinitionLength(next, new GridLength(GetDefinitionActualLength(next), GridUnitType.Star));
        }

        private void OnStopDrag()
        {
            SetCollapsedDirection();
            DefinitionBase previous, next;
            GetGridDefinitions(out previous, out next);
            // A drag that ends on a minimum makes the lengths from before the drag the ones
            // Restore returns to. Example: dragging the previous side from 3* down to its minimum
            // saves 3* for the restore.
            if (CollapsedDirection != GridSplitterExDirection.None)
            {
                _restorePrevious = _dragStartPrevious;
                _restoreNext = _dragStartNext;
            }
            SetFixedAfterMove();
        }

        private void SaveRestorePositions()
        {
            DefinitionBase previous, next;
            GetGridDefinitions(out previous, out next);
            _restorePrevious = GetDefinitionLength(previous);
            _restoreNext = GetDefinitionLength(next);
        }
        
        private void RestoreRestorePositions()
        {
            DefinitionBase previous, next;
            GetGridDefinitions(out previous, out next);
            SetDefinitionLength(previous, _restorePrevious);
            SetDefinitionLength(next, _restoreNext);
        }

        /// <summary>
        /// With FixedDirection None, both lengths become star values with the same Value. Otherwise
        /// the fixed side becomes pixels and the other side stars, unless the other side sits at
        /// its minimum. In that case the other side is held at its minimum in pixels and the fixed
        /// side takes 1*, so the collapse stays. In every branch the old Value is reused in the new
        /// unit.
        /// </summary>
        private void SetFixedAfterMove()
        {
            DefinitionBase previous, next;
            GetGridDefinitions(out previous, out next);
            if (FixedDirection == GridSplitterExDirection.None)
            {
                SetDefinitionLength(previous, new GridLength(GetDefinitionLength(previous).Value, GridUnitType.Star));
                SetDefinitionLength(next, new GridLength(GetDefinitionLength(next).Value, GridUnitType.Star));

            }
            else
            {
                DefinitionBase fixedDefinition = FixedDirection == GridSplitterExDirection.Previous ? previous : next;
                DefinitionBase adjustDefinition = FixedDirection == GridSplitterExDirection.Previous ? next : previous;

                GridLength fixedLength = GetDefinitionLength(fixedDefinition);
                double fixedValue = fixedLength.Value;
                double adjustValue = GetDefinitionLength(adjustDefinition).Value;
                if (adjustValue == GetDefinitionMinLength(adjustDefinition))
                {
                    SetDefinitionLength(fixedDefinition, new GridLength(1, GridUnitType.Star));
                    SetDefinitionLength(adjustDefinition, new GridLength(adjustValue, GridUnitType.Pixel));
                }
                else
                {
                    SetDefinitionLength(fixedDefinition, new GridLength(fixedValue, GridUnitType.Pixel));
                    SetDefinitionLength(adjustDefinition, new GridLength(adjustValue, GridUnitType.Star));
                }
            }
        }

        /// <summary>
        /// A non-Auto ResizeDirection is used as set. For Auto, a splitter that is not stretched
        /// horizontally resizes columns. One stretched both ways resizes columns when it is no
        /// wider than it is tall, and rows otherwise. Example: Auto, both alignments Stretch, 5
        /// wide and 300 tall gives Columns.
        /// </summary>
        private GridResizeDirection GetEffectiveResizeDirection()
        {
            GridResizeDirection resizeDirection = ResizeDirection;
            if (resizeDirection != GridResizeDirection.Auto)
            {
                return resizeDirection;
            }
            if (HorizontalAlignment != HorizontalAlignment.Stretch)
            {
                return GridResizeDirection.Columns;
            }
            if (VerticalAlignment == VerticalAlignment.Stretch && ActualWidth <= ActualHeight)
            {
                return GridResizeDirection.Columns;
            }
            return GridResizeDirection.Rows;
        }

        /// <summary>
        /// Any definition that is not a ColumnDefinition is treated as a RowDefinition.
        /// </summary>
        private double GetDefinitionActualLength(DefinitionBase db)
        {
            ColumnDefinition column = db as ColumnDefinition;
            if (column != null)
            {
                return column.ActualWidth;
            }
            RowDefinition row = (RowDefinition)db;
            return row.ActualHeight;
        }

        /// <summary>
        /// Reads MinWidth or MinHeight according to the definition's type, so the same collapse
        /// code serves both rows and columns.
        /// </summary>
        private double GetDefinitionMinLength(DefinitionBase db)
        {
            return (double)db.GetValue(db is ColumnDefinition ?
            ColumnDefinition.MinWidthProperty : RowDefinition.MinHeightProperty);
        }

        private GridLength GetDefinitionLength(DefinitionBase db)
        {
            return (GridLength)db.GetValue(db is ColumnDefinition ?
                ColumnDefinition.WidthProperty : RowDefinition.HeightProperty);
        }

        private void SetDefinitionLength(DefinitionBase db, GridLength length)
        {
            db.SetValue(db is ColumnDefinition ?
                ColumnDefinition.WidthProperty : RowDefinition.HeightProperty, length);
        }

        /// <summary>
        /// The indexes come from GetGridIndexes. An index outside the definitions collection
        /// throws, as it does for a splitter in the first column using PreviousAndNext.
        /// </summary>
        private void GetGridDefinitions(out DefinitionBase previous, out DefinitionBase next)
        {
            int splitterIndex;
            int previousIndex;
            int nextIndex;
            GetGridIndexes(out splitterIndex, out previousIndex, out nextIndex);
            Grid parent = GetGrid();
            if(GetEffectiveResizeDirection() == GridResizeDirection.Rows)
            {
                previous = parent.RowDefinitions[previousIndex];
                next = parent.RowDefinitions[nextIndex];
            }
            else
            {
                previous = parent.ColumnDefinitions[previousIndex];
                next = parent.ColumnDefinitions[nextIndex];
            }
        }

        /// <summary>
        /// Every layout operation goes through this method, so a splitter outside a Grid throws on
        /// its first load.
        /// </summary>
        private Grid GetGrid()
        {
            Grid parent = Parent as Grid;
            if (parent == null)
            {
                throw new InvalidOperationException("SwapGridSplitter can not function when logical parent is not a grid");
            }
            return parent;
        }

        private void GetGridIndexes(out int splitter, out int previous, out int next)
        {
            // The splitter's own Grid.Column or Grid.Row, chosen by the resize direction.
            splitter = (int)GetValue(
                GetEffectiveResizeDirection() == GridResizeDirection.Columns ?
                Grid.ColumnProperty : Grid.RowProperty);
            GridResizeBehavior behavior = ResizeBehavior;
            if (behavior == GridResizeBehavior.BasedOnAlignment)
            {
                // As for GridSplitter: aligned to the start of its own definition, the splitter
                // resizes the one before and its own; aligned to the end, its own and the one after.
                bool columns = GetEffectiveResizeDirection() == GridResizeDirection.Columns;
                if (columns ? HorizontalAlignment == HorizontalAlignment.Left : VerticalAlignment == VerticalAlignment.Top)
                    behavior = GridResizeBehavior.PreviousAndCurrent;
                else if (columns ? HorizontalAlignment == HorizontalAlignment.Right : VerticalAlignment == VerticalAlignment.Bottom)
                    behavior = GridResizeBehavior.CurrentAndNext;
            }
            // Example: a splitter in column 2 aligned Left resizes columns 1 and 2. One that is
            // stretched or centred keeps BasedOnAlignment and resizes columns 1 and 3.
            switch(behavior)
            {
                case GridResizeBehavior.CurrentAndNext:
                    previous = splitter;
                    next = splitter + 1;
                    break;
                case GridResizeBehavior.PreviousAndCurrent:
                    previous = splitter - 1;
                    next = splitter;
                    break;
                case GridResizeBehavior.PreviousAndNext:
                case GridResizeBehavior.BasedOnAlignment:
                default:
                    previous = splitter - 1;
                    next = splitter + 1;
                    break;
            }
        }

        private int GetElementGridIndex (UIElement element)
        {
            return (int)element.GetValue(GetEffectiveResizeDirection() == GridResizeDirection.Columns ? Grid.ColumnProperty : Grid.RowProperty);
        }

        private void SetElementGridIndex (UIElement element, int index)
        {
            element.SetValue(GetEffectiveResizeDirection() == GridResizeDirection.Columns ? Grid.ColumnProperty : Grid.RowProperty, index);
        }

        /// <summary>
        /// Parses the exact, case-sensitive enum name. A null or non-string parameter, or an
        /// unknown name, leaves None and returns false, because every exception is caught.
        /// </summary>
        public static bool TryGetDirection(object parameter, out GridSplitterExDirection direction)
        {
            bool success = false;
            direction = GridSplitterExDirection.None;

            try
            {
                direction = (GridSplitterExDirection)(Enum.Parse(typeof(GridSplitterExDirection), (string)parameter));
                success = true;
            }
            catch
            {
            }
            return success;
        }

        /// <summary>
        /// While a side is collapsed, its current length is only the minimum, so the saved length
        /// it would return to is given instead.
        /// </summary>
        public GridLength GetProperLength(GridSplitterExDirection direction)
        {
            DefinitionBase previous, next;
            GetGridDefinitions(out previous, out next);
            if(direction == GridSplitterExDirection.Previous)
            {
                if(CollapsedDirection != GridSplitterExDirection.None)
                {
                    return _restorePrevious;
                }
                else
                {
                    return GetDefinitionLength(previous);
                }
            }
            else if(direction == GridSplitterExDirection.Next)
            {
                if (CollapsedDirection != GridSplitterExDirection.None)
                {
                    return _restoreNext;
                }
                else
                {
                    return GetDefinitionLength(next);
                }
            }
            else
            {
                throw new ArgumentException("Direction to GridSplitterEx.GetProperLength can't be None");

            }
        }
    }
}
