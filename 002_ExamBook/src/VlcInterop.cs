/*
 * Declares cdecl P/Invoke entry points into the native libvlc library, with every native object
 * passed around as an IntPtr handle. The intended order is to create an instance, create media
 * from a location, build a player from that media, attach it to a window handle, then play, stop
 * and adjust the volume. Media, player and instance each have their own release call. The class
 * keeps no state, so callers own every returned handle and must release each one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Runtime.InteropServices;

        // Импортируем необходимые функции из libvlc.dll
        internal static class VlcInterop
        {
            /// <summary>
            /// The argv strings are marshalled as ANSI by default; a zero IntPtr result means the
            /// instance could not be created.
            /// </summary>
            [DllImport("libvlc.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr libvlc_new(int argc, string[] argv);

            [DllImport("libvlc.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr libvlc_media_new_location(IntPtr inst, string path);

            [DllImport("libvlc.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr libvlc_media_player_new_from_media(IntPtr media);
            /// <summary>
            /// hwnd is a native window handle, such as one from a WinForms host control, that the
            /// player draws its video into.
            /// </summary>
            [DllImport("libvlc.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void libvlc_media_player_set_hwnd(IntPtr player, IntPtr hwnd);

            [DllImport("libvlc.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void libvlc_media_player_play(IntPtr player);
            [DllImport("libvlc.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void libvlc_media_player_stop(IntPtr player);

            /// <summary>
            /// Returns an int instead of a bool: nonzero while playing, 0 otherwise.
            /// </summary>
            [DllImport("libvlc.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern int libvlc_media_player_is_playing(IntPtr mediaPlayer);

            [DllImport("libvlc.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void libvlc_media_release(IntPtr media);

            [DllImport("libvlc.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void libvlc_media_player_release(IntPtr player);

            [DllImport("libvlc.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern void libvlc_release(IntPtr instance);

            /// <summary>
            /// Volume is a percentage where 100 is normal; returns 0 when set and -1 when out of
            /// range.
            /// </summary>
            [DllImport("libvlc.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern int libvlc_audio_set_volume(IntPtr player, int volume);

            [DllImport("libvlc.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern int libvlc_audio_get_volume(IntPtr player);
        }
