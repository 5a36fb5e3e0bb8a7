using System;
using System.Runtime.InteropServices;

namespace PMShell
{
    /// <summary>The RECT structure defines the coordinates of the upper-left and 
    /// lower-right corners of a rectangle.</summary>
    /// <remarks>By convention, the right and bottom edges of the rectangle are 
    /// normally considered exclusive. In other words, the pixel whose coordinates 
    /// are ( right, bottom ) lie immediately outside of the the rectangle. 
    /// For example, when RECT is passed to the FillRect function, the rectangle 
    /// is filled up to, but not including, the right column and bottom row of pixels. 
    /// This structure is identical to the RECTL structure.</remarks>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        #region fields...
        /// <summary>Specifies the x-coordinate of the upper-left corner of the rectangle.</summary>
        public int Left;
        /// <summary>Specifies the y-coordinate of the upper-left corner of the rectangle.</summary>
        public int Top;
        /// <summary>Specifies the x-coordinate of the lower-right corner of the rectangle.</summary>
        public int Right;
        /// <summary>Specifies the y-coordinate of the lower-right corner of the rectangle.</summary>
        public int Bottom;
        #endregion
        #region constructors...
        /// <summary>
        /// Initializes a new instance of the RECT structure with the specified location and size.
        /// </summary>
        /// <param name="left">Specifies the x-coordinate of the upper-left corner of the rectangle.</param>
        /// <param name="top">Specifies the y-coordinate of the upper-left corner of the rectangle.</param>
        /// <param name="right">Specifies the x-coordinate of the lower-right corner of the rectangle.</param>
        /// <param name="bottom">Specifies the y-coordinate of the lower-right corner of the rectangle.</param>
        public RECT(int left, int top, int right, int bottom)
        {
            // Fields are assigned as given; nothing checks that left is no greater than right or
            // that top is no greater than bottom.
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
        #endregion
    }

    /// <summary>The POINT structure defines the x- and y- coordinates of a point.</summary>
    /// <remarks>This structure is identical to the POINTL structure.</remarks>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        #region fields...
        /// <summary>Specifies the x-coordinate of the point.</summary>
        public int X;
        /// <summary>Specifies the y-coordinate of the point.</summary>
        public int Y;
        #endregion
        #region constructors...
        /// <summary>
        /// Initializes a new instance of the POINT structure with the specified coordinates.
        /// </summary>
        /// <param name="x">Specifies the x-coordinate of the point.</param>
        /// <param name="y">Specifies the y-coordinate of the point.</param>
        public POINT(int x, int y)
        {
            // Sequential layout keeps X then Y as two consecutive 32-bit ints, the order a native
            // POINT expects.
            X = x;
            Y = y;
        }
        #endregion
    }

    /// <summary>
    /// The Win32 placement of a window: its show state and its positions when minimized,
    /// maximized and restored.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }
}
