/*
 * Writes a RadDropDownList's enabled, read-only, height, arrow-button, style and theme state to
 * the console, and wires its arrow button to open the list by hand. DiagnoseDropDown only reads
 * state. ForceArrowButtonToWork changes the arrow button and subscribes a mouse handler.
 * ToggleDropDown closes the popup when it is shown and otherwise opens it.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Telerik.WinControls;
using Telerik.WinControls.Paint;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.Rendering;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Localization;

namespace BelteRix.Bridge.Manager
{
    // Create a diagnostic class to inspect DropDown control state
    public static class DropDownDiagnostics
    {
        public static void DiagnoseDropDown(RadDropDownList dropDown, string name)
        {
            var arrowButton = dropDown.DropDownListElement.ArrowButton;

            Console.WriteLine($"=== Diagnostics for {name} ===");
            Console.WriteLine($"Control Enabled: {dropDown.Enabled}");
            Console.WriteLine($"Control ReadOnly: {dropDown.ReadOnly}");
            Console.WriteLine($"Control Height: {dropDown.Height}");
            Console.WriteLine($"Arrow Button Enabled: {arrowButton.Enabled}");
            Console.WriteLine($"Arrow Button Visibility: {arrowButton.Visibility}");
            Console.WriteLine($"Arrow Button Bounds: {arrowButton.ControlBoundingRectangle}");
            Console.WriteLine($"DropDownStyle: {dropDown.DropDownStyle}");
            Console.WriteLine($"Theme: {dropDown.ThemeName}");
            // The blank line keeps the block for each diagnosed control apart when several are
            // printed in a row.
            Console.WriteLine();
        }

        // Method to properly enable a disabled arrow button
        public static void ForceArrowButtonToWork(RadDropDownList dropDown)
        {
            // Each call subscribes one more MouseDown handler, so calling this twice on the same
            // control makes one left click call ShowDropDown twice.
            var arrowButton = dropDown.DropDownListElement.ArrowButton;

            // Make sure it's enabled
            arrowButton.Enabled = true;

            // Turn off the element shadow
            arrowButton.EnableElementShadow = false;

            // Add explicit mouse handling
            arrowButton.MouseDown += (s, e) =>
            {
                // The lambda reads dropDown.Enabled at click time rather than when it was
                // subscribed, so disabling the control later still blocks opening; right and
                // middle clicks do nothing.
                if (e.Button == MouseButtons.Left && dropDown.Enabled)
                {
                    // Manually toggle the dropdown
                    dropDown.ShowDropDown();
                }
            };
        }

        // Alternative method if still not working
        private static void ToggleDropDown(RadDropDownList dropDown)
        {
            // Any exception from reading the popup or from closing it falls through to the catch,
            // which opens the list instead.
            try
            {
                // Try to access the popup directly
                var popup = dropDown.DropDownListElement.Popup;
                // A null popup counts as closed, so the list is opened.
                if (popup != null && popup.Visible)
                {
                    dropDown.CloseDropDown();
                }
                else
                {
                    dropDown.ShowDropDown();
                }
            }
            catch (Exception)
            {
                // Fallback to ShowDropDown
                dropDown.ShowDropDown();
            }
        }
    }
}
