using System;
using System.Collections.Generic;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// Converts a bound value to the type a view needs.
    /// </summary>
    public interface IValueConverter
    {
        object Convert(object value, Type targetType);
    }

    /// <summary>
    /// Gives the converter of a name: the class of that name that implements IValueConverter, made
    /// once.
    /// </summary>
    public class ValueConverterProvider
    {
        private readonly Dictionary<string, IValueConverter> converters = new Dictionary<string, IValueConverter>();

        public IValueConverter GetValueConverter(string name)
        {
            IValueConverter converter;
            if (!converters.TryGetValue(name, out converter))
            {
                foreach (var type in typeof(ValueConverterProvider).Assembly.GetTypes())
                {
                    if (type.Name == name && typeof(IValueConverter).IsAssignableFrom(type))
                    {
                        converter = (IValueConverter)Activator.CreateInstance(type);
                    }
                }

                converters[name] = converter;
            }

            return converter;
        }

        private class Nested
        {
            static Nested()
            {
            }

            internal static readonly ValueConverterProvider instance = new ValueConverterProvider();
        }

        public static ValueConverterProvider Instance
        {
            get { return Nested.instance; }
        }
    }
}
