/*
 * A label variant that keeps all of ElementLabel's behaviour and only replaces its defaults after
 * the base constructor runs: Courier at size 10, black on white, with SimpleLabelTemplate.
 */
using System.Windows.Media;

namespace WpfHardwareEditor.ViewModels.Elements
{
    public class ElementSimpleLabel : ElementLabel
    {
        #region Global Methods

        public ElementSimpleLabel()
            : base()
        {
            _dragTemplateName = "SimpleLabelTemplate";
            _fontFamily = "Courier";
            _fontSize = 10;
            _textColor = Brushes.Black;
            _backgroundColor = Brushes.White;
            _elementType = Types.ElementTypes.SimpleLabel;
        }

        #endregion
    }
}
