/*
 * Base for settings objects. It raises PropertyChanged, offers save and reset hooks that do
 * nothing here, and acts as its own type descriptor so property grids see a filtered property
 * list. Properties marked with CryptoParameterAttribute are listed only when
 * CryptoParameterAttribute.IsCryptoVersion is true, and every other descriptor query goes to the
 * standard TypeDescriptor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Windows.Media;
using OBVENO.Types;
using Utils.Common.Logging;
using Color = System.Drawing.Color;

namespace SyveFen
{
    public class Settings : ICustomTypeDescriptor
    {
        /// <summary>
        /// The attribute targets the event's backing field, so serializers that honour
        /// NonSerialized skip the subscriber list.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public string Caption = string.Empty;

        public Settings()
        {

        }
        public virtual void SetAsDefault()
        {

        }
        public virtual void ResetDefault()
        {

        }
        /// <summary>
        /// Writes each readable and writable public property back with its own value, so every
        /// setter runs and raises its notification; a setter that validates may still reject the
        /// value.
        /// </summary>
        protected void InitializeSettings()
        {
            foreach (var propertyInfo in GetType().GetProperties())
            {
                if (!propertyInfo.CanWrite)
                {
                    continue;
                }
                if (!propertyInfo.CanRead)
                {
                    continue;
                }

                propertyInfo.SetValue(
                    this,
                    propertyInfo.GetValue(this, null),
                    null);
            }
        }
        /// <summary>
        /// With no argument, CallerMemberName supplies the name of the calling member.
        /// </summary>
        protected virtual void OnChangeProperty([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(
                this,
                new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Properties without the attribute are always kept.
        /// </summary>
        private PropertyDescriptorCollection GetAllProperties()
        {
            return new PropertyDescriptorCollection(TypeDescriptor.GetProperties(this, true)
                .OfType<PropertyDescriptor>()
                .Where(x =>
                    x.Attributes.OfType<CryptoParameterAttribute>().FirstOrDefault() != null
                        ? CryptoParameterAttribute.IsCryptoVersion : true)
                .ToArray());
        }

        /// <summary>
        /// Passing true makes TypeDescriptor ignore this custom descriptor, which keeps each call
        /// from looping back into these methods.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(this, true);

        string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true);

        string ICustomTypeDescriptor.GetComponentName() => TypeDescriptor.GetComponentName(this, true);

        TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(this, true);

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);

        /// <summary>
        /// The attributes argument is not used as a filter; both overloads return the same list.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            return GetAllProperties();
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return GetAllProperties();
        }

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) => this;
    }
}
