namespace ExamBook.Code
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;

    /// <summary>
    /// Убрать кнопки развернуть и свернуть из заголовка окна WPF
    /// </summary>
    static class WindowStyler
    {
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        public static void DisableMaximize(Window window)
        {
            RemoveStyle(window, WS_MAXIMIZEBOX);
        }

        public static void DisableMinimize(Window window)
        {
            RemoveStyle(window, WS_MINIMIZEBOX);
        }

        private static void RemoveStyle(Window window, int style)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~style);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
