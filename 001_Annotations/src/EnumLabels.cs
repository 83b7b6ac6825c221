using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Annotations
{
    /// <summary>The text shown for an enum member.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumLabelAttribute : Attribute
    {
        public EnumLabelAttribute(string label)
        {
            Label = label;
        }

        public string Label { get; }
    }

    /// <summary>An enum value with its label; lists and combo boxes show the label.</summary>
    public sealed class EnumItem<T>
    {
        public EnumItem(FieldInfo field)
        {
            Value = (T)field.GetValue(null);
            Label = field.GetAttributes<EnumLabelAttribute>(false).Select(a => a.Label).FirstOrDefault() ?? field.Name;
        }

        public T Value { get; }
        public string Label { get; }

        public override string ToString() => Label;
    }

    /// <summary>One item per member of T, in declaration order.</summary>
    public sealed class EnumBindingList<T> : BindingList<EnumItem<T>>
    {
        public EnumBindingList()
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)) {
                Add(new EnumItem<T>(field));
            }
        }
    }

    /// <summary>Shows enum values by their EnumLabel text and reads them back from it.</summary>
    public sealed class EnumStringConverter<T> : EnumConverter
    {
        private readonly EnumBindingList<T> items = new EnumBindingList<T>();

        public EnumStringConverter() : base(typeof(T))
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var item = items.FirstOrDefault(i => i.Value.Equals(value));
            return destinationType == typeof(string) && item != null ? item.Label : base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var item = items.FirstOrDefault(i => i.Label == value as string);
            return item != null ? item.Value : base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>Base of objects that tell bindings and grids when a property changes.</summary>
    public abstract class NotifyingObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
