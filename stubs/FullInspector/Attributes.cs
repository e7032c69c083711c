// Stands in for FullInspector (Unity Asset Store inspector/serialization library): the inspector attributes src puts on its members.
using System;

namespace FullInspector
{
    public class ShowInInspectorAttribute : Attribute { }
    public class NotSerializedAttribute : Attribute { }
    public class InspectorHidePrimaryAttribute : Attribute { }
    public class InspectorIndentAttribute : Attribute { }
    public class InspectorDisabledAttribute : Attribute { }
    public class InspectorDividerAttribute : Attribute { }
    public class InspectorButtonAttribute : Attribute { }

    public class InspectorOrderAttribute : Attribute
    {
        public readonly double Order;
        public InspectorOrderAttribute(double order) { Order = order; }
    }

    public class InspectorMarginAttribute : Attribute
    {
        public readonly int Margin;
        public InspectorMarginAttribute(int margin) { Margin = margin; }
    }

    public class InspectorRangeAttribute : Attribute
    {
        public readonly float Min, Max;
        public InspectorRangeAttribute(float min, float max) { Min = min; Max = max; }
    }

    public class InspectorCommentAttribute : Attribute
    {
        public readonly CommentType Type;
        public readonly string Comment;
        public InspectorCommentAttribute(string comment) : this(CommentType.Info, comment) { }
        public InspectorCommentAttribute(CommentType type, string comment) { Type = type; Comment = comment; }
    }

    // One member carries two categories (AppSettings.activePlatform).
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InspectorCategoryAttribute : Attribute
    {
        public readonly string Category;
        public InspectorCategoryAttribute(string category) { Category = category; }
    }

    public class InspectorTooltipAttribute : Attribute
    {
        public readonly string Tooltip;
        public InspectorTooltipAttribute(string tooltip) { Tooltip = tooltip; }
    }

    public class InspectorHeaderAttribute : Attribute
    {
        public readonly string Header;
        public InspectorHeaderAttribute(string header) { Header = header; }
    }

    public class InspectorNameAttribute : Attribute
    {
        public readonly string DisplayName;
        public InspectorNameAttribute(string displayName) { DisplayName = displayName; }
    }

    public class InspectorShowIfAttribute : Attribute
    {
        public readonly string ConditionalMemberName;
        public InspectorShowIfAttribute(string conditionalMemberName) { ConditionalMemberName = conditionalMemberName; }
    }

    public class InspectorHideIfAttribute : Attribute
    {
        public readonly string ConditionalMemberName;
        public InspectorHideIfAttribute(string conditionalMemberName) { ConditionalMemberName = conditionalMemberName; }
    }
}
