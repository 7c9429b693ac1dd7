// Stand-in for the Heavy-Duty Inspector asset (editor inspector extensions): the attributes the game puts on
// fields. They only carry their settings; there is no inspector to draw them here.
using UnityEngine;

namespace HeavyDutyInspector
{
    /// <summary>Header box or line drawn above a field.</summary>
    public enum Style
    {
        Box,
        Line,
    }

    public enum Alignment
    {
        Left,
        Center,
        Right,
    }

    public enum ColorEnum
    {
        Black,
        White,
    }

    /// <summary>A field shown as a list whose items can be dragged into another order.</summary>
    public class ReorderableListAttribute : PropertyAttribute
    {
        public bool doubleComponentRefSizeInChildren { get; private set; }

        public ReorderableListAttribute() : this(false) { }

        public ReorderableListAttribute(bool doubleComponentRefSizeInChildren)
        {
            this.doubleComponentRefSizeInChildren = doubleComponentRefSizeInChildren;
        }
    }

    /// <summary>A bool field drawn as a button that calls the named method of the component.</summary>
    public class ButtonAttribute : PropertyAttribute
    {
        public string buttonText { get; private set; }
        public string buttonFunction { get; private set; }
        public bool hideVariable { get; private set; }

        public ButtonAttribute(string buttonText, string buttonFunction, bool hideVariable)
        {
            this.buttonText = buttonText;
            this.buttonFunction = buttonFunction;
            this.hideVariable = hideVariable;
        }
    }

    /// <summary>A styled header drawn above a field.</summary>
    public class ComplexHeaderAttribute : PropertyAttribute
    {
        public string text { get; private set; }
        public Style style { get; private set; }
        public Alignment textAlignment { get; private set; }
        public ColorEnum textColor { get; private set; }
        public ColorEnum backgroundColor { get; private set; }

        public ComplexHeaderAttribute(string text, Style style, Alignment textAlignment, ColorEnum textColor, ColorEnum backgroundColor)
        {
            this.text = text;
            this.style = style;
            this.textAlignment = textAlignment;
            this.textColor = textColor;
            this.backgroundColor = backgroundColor;
        }
    }
}
