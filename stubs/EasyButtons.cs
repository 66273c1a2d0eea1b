// Stand-in for the editor-button package (EasyButtons): marks a method as an inspector button.
using System;

namespace EasyButtons
{
    public enum ButtonMode { AlwaysEnabled }

    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(ButtonMode mode) { }
    }
}
