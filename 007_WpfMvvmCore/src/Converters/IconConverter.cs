/*
 * Turns a pack-style resource path into the first image frame of a manifest resource embedded in
 * an already loaded assembly. If that fails, the converter parameter is tried as a second path.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace WpfMvvmCore.Converters
{
    public class IconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Slashes and semicolons become dots to match manifest resource naming:
            // "/MyApp;component/Images/icon.png" becomes ".MyApp.component.Images.icon.png" and
            // then loses its leading dot.
            var _asmBuiltin = (value?.ToString() ?? string.Empty).Replace('/', '.').Replace(';', '.');

            if(_asmBuiltin.StartsWith("."))
            {
                _asmBuiltin = _asmBuiltin.Remove(0, 1);
            }

            // The assembly name is the text before ".component.", or the first dot segment
            // otherwise. Removing "component." below then leaves "MyApp.Images.icon.png" as the
            // resource name.
            var assemblyName = _asmBuiltin.Contains(".component.") ? _asmBuiltin.Substring(0, _asmBuiltin.IndexOf(".component.", StringComparison.Ordinal)) : _asmBuiltin.Split('.')[0];

            _asmBuiltin = _asmBuiltin.Replace("component.", string.Empty);

            if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(_asmBuiltin))
            {
                var asmModules = System.AppDomain.CurrentDomain.GetAssemblies();

                // Only assemblies already loaded into the current domain are searched; if none
                // matches, the fallback runs.
                var asm = asmModules.Where(n => n.GetName().Name == assemblyName).FirstOrDefault();
                if (asm != null)
                {
                    var _stream = asm.GetManifestResourceStream(_asmBuiltin);
                    if (_stream != null)
                    {
                        BitmapDecoder decoder = BitmapDecoder.Create(_stream, BitmapCreateOptions.None, BitmapCacheOption.None);
                        return decoder.Frames[0];
                    }
                }
            }

            // fallback to parameter as the resource path
            if (parameter != null)
            {
                // The recursive call passes a null parameter, so the fallback is tried at most
                // once.
                return Convert(parameter, targetType, null, culture);
            }
            return null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
