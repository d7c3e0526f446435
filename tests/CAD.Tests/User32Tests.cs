/*
 * Calls CommandLine.MinimizeWindow and uses the user32 functions GetActiveWindow and IsIconic to
 * check that the active window is not minimised before the call and is minimised after it. Loading
 * user32.dll ties the test to Windows.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

namespace CAD.Tests
{
    public class User32Tests
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hwnd);

        [Fact]
        public void MinimizeWindowMinimisesTheActiveWindow()
        {
            // Added to an inactive object, so its Awake does not read the command line.
            var holder = new GameObject("window");
            holder.SetActive(false);
            var commandLine = holder.AddComponent<CommandLine>();
            // The window must start out not minimised, or the final check proves nothing.
            Assert.False(IsIconic(GetActiveWindow()));

            commandLine.MinimizeWindow();

            Assert.True(IsIconic(GetActiveWindow()));
        }
    }
}
