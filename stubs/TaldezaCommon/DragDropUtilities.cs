// Stand-in for TaldezaCommon's DragDrop.Utilities: whether the mouse moved far enough to start a drag.
using System;
using System.Windows;

namespace TALDEZA.Common.DragDrop
{
    public static class Utilities
    {
        public static bool IsMovementBigEnough(Point start, Point now)
        {
            return Math.Abs(now.X - start.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                   Math.Abs(now.Y - start.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }
    }
}
