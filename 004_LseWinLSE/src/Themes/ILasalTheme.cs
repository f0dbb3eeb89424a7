using System;
using System.Windows;
using System.Windows.Media;
using LseWin.LSE.Picturemask;

namespace LseWin.LSE.Themes
{
    /// <summary>
    /// Theme entry of a list, disposable. Callers that remove a theme from use dispose it.
    /// </summary>
    public interface ILasalTheme : IListMember, IDisposable
    {
        /// <summary>
        /// Signed short, so a side delta may be negative.
        /// </summary>
        short Delta_l { get; }

        /// <summary>
        /// Signed short, like Delta_l.
        /// </summary>
        short Delta_r { get; }

        /// <summary>
        /// Signed short, like Delta_l.
        /// </summary>
        short Delta_t { get; }

        /// <summary>
        /// Signed short, like Delta_l.
        /// </summary>
        short Delta_b { get; }


        /// <summary>
        /// Ushort identifier, range 0 to 65535.
        /// </summary>
        ushort Id { get; }

        /// <summary>
        /// Byte value, range 0 to 255.
        /// </summary>
        byte ColorCourse { get; }

        /// <summary>
        /// Frame0 and Frame1 are two separate ILasalFrameWork instances.
        /// </summary>
        ILasalFrameWork Frame0 { get; }

        ILasalFrameWork Frame1 { get; }

        /// <summary>
        /// Reports whether the theme has an action area. See GetActionPosition.
        /// </summary>
        bool IsAction();

        /// <summary>
        /// Draws into a WPF DrawingContext at the given size. The two flags invert the colours and
        /// the frame independently.
        /// </summary>
        void Render(DrawingContext drawingContext, double width, double height, Color color_back,
                    Color color_hatch, Color color_topleft, Color color_bottomright, bool color_invers, bool frame_invers);

        /*! <summary>
        Ermittelt das Rand-Masken-Objekt für einen System-Theme-Rahmen.
        </summary>
        <param name="padding">*out</param>
        <param name="width">in</param>
        <param name="height">in</param> */
        void GetPadding(out ILasalRoom padding, double width, double height);

        /// <summary>
        /// Returns a WPF Thickness. The other overload yields an ILasalRoom for a given width and
        /// height.
        /// </summary>
        Thickness GetPadding();

        /*! <summary>
        Ermittelt die Aktionsområde für einen System-Theme-Rahmen.
        </summary>
        <param name="xy1">out</param>
        <param name="xy2">out</param>
        <param name="width">in</param>
        <param name="height">in</param> */

        void GetActionPosition(out Point xy1, out Point xy2, double width, double height);
    }
}
