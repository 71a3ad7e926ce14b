using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace BelbeTia.Core.Win32
{
	/// <summary>Commands of <see cref="Win32Helper.ShowWindow"/> (the values of the Windows SW_ constants).</summary>
	public enum ShowWindowCmds
	{
		SW_SHOWNORMAL = 1,
		SW_SHOW = 5
	}

	/// <summary>Indexes of <see cref="Win32Helper.GetDeviceCaps"/> (the values of the Windows constants).</summary>
	public enum DeviceCap
	{
		LOGPIXELSX = 88,
		LOGPIXELSY = 90
	}

	/// <summary>
	/// The window, device-context, INI-file and drive calls the client makes. Each is written with the
	/// managed API that does the same job (Windows Forms for the windows of this process, System.Drawing
	/// for device contexts, a managed INI reader, DriveInfo), so that it also runs under Mono.
	/// </summary>
	public static class Win32Helper
	{
		private static readonly Dictionary<IntPtr, Graphics> deviceContexts = new Dictionary<IntPtr, Graphics>();
		private static readonly Dictionary<IntPtr, PointF> resolutions = new Dictionary<IntPtr, PointF>();

		public static bool IsIconic(IntPtr hWnd)
		{
			Form form = Control.FromHandle(hWnd) as Form;
			return form != null && form.WindowState == FormWindowState.Minimized;
		}

		/// <summary>Shows the window, restoring it when minimized; true when it was visible before.</summary>
		public static bool ShowWindow(IntPtr hWnd, ShowWindowCmds cmd)
		{
			Control control = Control.FromHandle(hWnd);
			if (control == null)
			{
				return false;
			}
			bool wasVisible = control.Visible;
			Form form = control as Form;
			if (form != null && form.WindowState == FormWindowState.Minimized)
			{
				form.WindowState = FormWindowState.Normal;
			}
			control.Show();
			return wasVisible;
		}

		public static bool SetForegroundWindow(IntPtr hWnd)
		{
			Form form = Control.FromHandle(hWnd) as Form;
			if (form == null)
			{
				return false;
			}
			form.Activate();
			return true;
		}

		/// <summary>A device context of the window, or of the screen for IntPtr.Zero; give it back with ReleaseDC.</summary>
		public static IntPtr GetDC(IntPtr hWnd)
		{
			Graphics graphics = Graphics.FromHwnd(hWnd);
			// The resolution is read first: a Graphics whose handle is out can't be asked anything.
			PointF dpi = new PointF(graphics.DpiX, graphics.DpiY);
			IntPtr hdc = graphics.GetHdc();
			lock (deviceContexts)
			{
				deviceContexts[hdc] = graphics;
				resolutions[hdc] = dpi;
			}
			return hdc;
		}

		public static int GetDeviceCaps(IntPtr hdc, DeviceCap index)
		{
			PointF dpi;
			lock (deviceContexts)
			{
				if (!resolutions.TryGetValue(hdc, out dpi))
				{
					return 0;
				}
			}
			return (int)(index == DeviceCap.LOGPIXELSX ? dpi.X : dpi.Y);
		}

		public static int ReleaseDC(IntPtr hWnd, IntPtr hdc)
		{
			Graphics graphics;
			lock (deviceContexts)
			{
				if (!deviceContexts.TryGetValue(hdc, out graphics))
				{
					return 0;
				}
				deviceContexts.Remove(hdc);
				resolutions.Remove(hdc);
			}
			graphics.ReleaseHdc(hdc);
			graphics.Dispose();
			return 1;
		}

		/// <summary>
		/// Sets the window's region (IntPtr.Zero removes it); nonzero when the window was found. A window
		/// that is not a Windows Forms control (a WPF window) goes to the system's SetWindowRgn.
		/// </summary>
		public static int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool redraw)
		{
			Control control = Control.FromHandle(hWnd);
			if (control == null)
			{
				return NativeSetWindowRgn(hWnd, hRgn, redraw);
			}
			control.Region = hRgn == IntPtr.Zero ? null : Region.FromHrgn(hRgn);
			if (redraw)
			{
				control.Invalidate();
			}
			return 1;
		}

		[System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SetWindowRgn")]
		private static extern int NativeSetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool bRedraw);

		/// <summary>The "key=value" lines of a section of an INI file; false when the file or section is missing.</summary>
		public static bool GetPrivateProfileSection(string section, string file, out string[] lines)
		{
			List<string> found = ReadSection(section, file);
			lines = found == null ? new string[0] : found.ToArray();
			return found != null;
		}

		/// <summary>
		/// Copies the value of a key of an INI file (or the default) into the buffer, at most size - 1
		/// characters, and returns the number of characters copied.
		/// </summary>
		public static int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder buffer, int size, string file)
		{
			string value = defaultValue ?? string.Empty;
			List<string> lines = ReadSection(section, file);
			if (lines != null)
			{
				foreach (string line in lines)
				{
					int eq = line.IndexOf('=');
					if (eq > 0 && string.Compare(line.Substring(0, eq).Trim(), key, true) == 0)
					{
						value = line.Substring(eq + 1).Trim();
						if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
						{
							value = value.Substring(1, value.Length - 2);
						}
						break;
					}
				}
			}
			if (value.Length > size - 1)
			{
				value = value.Substring(0, Math.Max(size - 1, 0));
			}
			buffer.Length = 0;
			buffer.Append(value);
			return value.Length;
		}

		/// <summary>The type of a drive, with the Windows numbers (2 removable, 3 fixed, 4 network, 5 CD-ROM, 6 RAM disk).</summary>
		public static uint GetDriveType(string root)
		{
			try
			{
				switch (new DriveInfo(root).DriveType)
				{
					case DriveType.NoRootDirectory: return 1;
					case DriveType.Removable: return 2;
					case DriveType.Fixed: return 3;
					case DriveType.Network: return 4;
					case DriveType.CDRom: return 5;
					case DriveType.Ram: return 6;
				}
			}
			catch (ArgumentException)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>The non-empty, non-comment lines of a section, or null when the file or section is missing.</summary>
		private static List<string> ReadSection(string section, string file)
		{
			if (!File.Exists(file))
			{
				return null;
			}
			List<string> lines = null;
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					if (lines != null)
					{
						break;
					}
					if (string.Compare(line.Substring(1, line.Length - 2).Trim(), section, true) == 0)
					{
						lines = new List<string>();
					}
				}
				else if (lines != null && line.Length > 0 && !line.StartsWith(";"))
				{
					lines.Add(line);
				}
			}
			return lines;
		}
	}
}
