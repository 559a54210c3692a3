/*
 * Reflection helpers that map enum members to and from their Description attribute text. They also
 * build a list of display-text and member-name pairs for AuthenticationMethod. ListAll walks the
 * enum's member names and looks up each one's text through the name-based GetEnumDescription.
 * GetEnumValue runs the reverse lookup: it matches either a description or a member name and
 * returns the boxed enum value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

namespace SollaLor.Enums
{
    /// <summary>
    /// Name holds the Description text and Value holds the enum member name as a string.
    /// </summary>
    public class AuthenticationMethodClass
    {
        public string Name
        {
            get;
            set;
        }
        public string Value
        {
            get;
            set;
        }
        public AuthenticationMethodClass()
        {
        }
        public AuthenticationMethodClass(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
        public static List<AuthenticationMethodClass> ListAll()
        {
            List<AuthenticationMethodClass> types = new List<AuthenticationMethodClass>();
            // Enum.GetNames yields names in order of underlying value, so the list comes out as
            // standard, api, radius.
            string[] names = Enum.GetNames(typeof(AuthenticationMethod));
            foreach (string name in names)
            {
                try
                {
                    // A member without a Description gets its own name as the text. Any name whose
                    // lookup throws is skipped by the catch below.
                    string _name = EnumDescConverter.GetEnumDescription(typeof(AuthenticationMethod), name);
                    types.Add(new AuthenticationMethodClass(_name, name));
                }
                catch
                {
                    continue;
                }
            }
            return types;
        }

    }


    public class EnumDescConverter
    {
        public static string GetEnumDescription(Enum value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            // A value with no matching field, such as a number outside the enum, leaves fi null,
            // so the next line throws.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Returns the first Description's text, or the member name when the member has none.
            return (attributes.Length > 0) ? attributes[0].Description : value.ToString();
        }
        public static string GetEnumDescription(Type value, string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (value == null)
                throw new ArgumentNullException("value");

            // GetField matches the name case-sensitively, so "API" would not find api and fi would
            // be null.
            FieldInfo fi = value.GetField(name);
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return (attributes.Length > 0) ? attributes[0].Description : name;
        }



        public static object GetEnumValue(Type value, string description)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            if (description == null)
                throw new ArgumentNullException("description");
            // Fields are checked in declared order, and the first field whose description or name
            // equals the text wins.
            FieldInfo[] fis = value.GetFields();
            foreach (FieldInfo fi in fis)
            {
                DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes.Length > 0)
                {
                    if (attributes[0].Description == description)
                    {
                        // For a static enum field the object argument is ignored, and the boxed
                        // enum value is returned.
                        return fi.GetValue(fi.Name);
                    }
                }
                if (fi.Name == description)
                {
                    return fi.GetValue(fi.Name);
                }
            }
            // When nothing matches, the input string itself is returned, so callers get a string
            // instead of an enum value and must check the type.
            return description;
        }
    }
}
