using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Xml;
using CommandInterfaces;
using ParamObj;

namespace NorleriaUtilities
{
    /// <summary>
    /// Saves and loads an object's settings as the attributes of an XML element. The settings are
    /// the fields marked PersistOnly and the public read/write properties not marked AccessOnly.
    /// </summary>
    public class XMLUtils
    {
        /// <summary>
        /// An element named ElementName with a TYPE attribute holding Obj's full type name and an
        /// attribute for each setting. Settings that are null, or whose type cannot be written as
        /// text, are left out.
        /// </summary>
        public static XmlElement SaveObject(XmlDocument Doc, object Obj, string ElementName, bool AppendToDocument)
        {
            XmlElement Element = Doc.CreateElement(ElementName);
            Element.SetAttribute("TYPE", Obj.GetType().FullName);

            foreach (MemberInfo Setting in GetSettings(Obj.GetType()))
            {
                object Value = GetSettingValue(Setting, Obj);
                TypeConverter Converter = GetConverter(Setting);

                if (Value != null && Converter != null)
                {
                    Element.SetAttribute(Setting.Name, Converter.ConvertToInvariantString(Value));
                }
            }

            if (AppendToDocument)
            {
                Doc.AppendChild(Element);
            }

            return Element;
        }

        /// <summary>
        /// The element of SaveObject with the element of each sub-object appended in order.
        /// </summary>
        public static XmlElement SaveCompositeObject(XmlDocument Doc, object Obj, ArrayList SubObjects, string ElementName)
        {
            XmlElement Element = SaveObject(Doc, Obj, ElementName, false);

            foreach (ICommandInterface SubObject in SubObjects)
            {
                Element.AppendChild(SubObject.SaveObject(Doc));
            }

            return Element;
        }

        /// <summary>
        /// Sets each setting of Obj that has an attribute in Element. Settings without one keep
        /// their value.
        /// </summary>
        public static void LoadObject(XmlElement Element, object Obj)
        {
            foreach (MemberInfo Setting in GetSettings(Obj.GetType()))
            {
                TypeConverter Converter = GetConverter(Setting);

                if (Converter != null && Element.HasAttribute(Setting.Name))
                {
                    object Value = Converter.ConvertFromInvariantString(Element.GetAttribute(Setting.Name));
                    SetSettingValue(Setting, Obj, Value);
                }
            }
        }

        /// <summary>
        /// The text of the named attribute, or "" when the node has none.
        /// </summary>
        public static string GetNodeAttributeText(XmlNode Node, string Name)
        {
            string Text = "";

            if (Node.Attributes != null && Node.Attributes[Name] != null)
            {
                Text = Node.Attributes[Name].Value;
            }

            return Text;
        }

        #region Settings
        /// <summary>
        /// The PersistOnly fields of ObjType and its base types, then its public read/write
        /// properties that are neither AccessOnly nor indexers.
        /// </summary>
        internal static List<MemberInfo> GetSettings(Type ObjType)
        {
            List<MemberInfo> Settings = new List<MemberInfo>();

            for (Type Current = ObjType; Current != null; Current = Current.BaseType)
            {
                foreach (FieldInfo Field in Current.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                              BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Field.IsDefined(typeof(PersistOnlyAttribute), true))
                    {
                        Settings.Add(Field);
                    }
                }
            }

            foreach (PropertyInfo Property in ObjType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (Property.GetGetMethod() != null && Property.GetSetMethod() != null &&
                    Property.GetIndexParameters().Length == 0 &&
                    !Property.IsDefined(typeof(AccessOnlyAttribute), true))
                {
                    Settings.Add(Property);
                }
            }

            return Settings;
        }

        internal static object GetSettingValue(MemberInfo Setting, object Obj)
        {
            FieldInfo Field = Setting as FieldInfo;
            return Field != null ? Field.GetValue(Obj) : ((PropertyInfo)Setting).GetValue(Obj, null);
        }

        internal static void SetSettingValue(MemberInfo Setting, object Obj, object Value)
        {
            FieldInfo Field = Setting as FieldInfo;

            if (Field != null)
            {
                Field.SetValue(Obj, Value);
            }
            else
            {
                ((PropertyInfo)Setting).SetValue(Obj, Value, null);
            }
        }

        /// <summary>
        /// The converter of the setting's type, or null when it cannot convert to and from text.
        /// </summary>
        private static TypeConverter GetConverter(MemberInfo Setting)
        {
            FieldInfo Field = Setting as FieldInfo;
            Type SettingType = Field != null ? Field.FieldType : ((PropertyInfo)Setting).PropertyType;
            TypeConverter Converter = TypeDescriptor.GetConverter(SettingType);

            if (Converter.CanConvertTo(typeof(string)) && Converter.CanConvertFrom(typeof(string)))
            {
                return Converter;
            }

            return null;
        }
        #endregion
    }
}
