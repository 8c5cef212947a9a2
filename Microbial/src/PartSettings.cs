/*
 * Parses a part's settings string of the form name, optional letter flags and optional number,
 * separated by dots, into Name and the Weldable and IsOpen flags. Position, orientation, scale and
 * mesh data are not parsed and are set by callers.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Microbial {
	public class PartSettings {
		public string SettingsString = "";
		public string Name = "";
		public Vector3 Position = Vector3.Zero;
		public Quaternion Orientation = Quaternion.Identity;
		public bool Weldable = false;
		public bool IsOpen = false;
		public Vector3 Scale;
		public Vector3[] Vertices;
		public int[] Indices;

		public PartSettings(string settingsString) {
			Parse(settingsString);
		}

		public void Parse(string settingsString) {
			SettingsString = settingsString;
			Weldable = false;
			IsOpen = false;

			// For example, "Polyp.O.3" gives Name "Polyp" and flags "O", so IsOpen is true; the
			// number group is matched but never read. A non-matching string such as "a.b.c" keeps
			// the whole string as Name.
			Match match = Regex.Match(settingsString, @"^([^.]+)\.?([A-Za-z]+)?\.?([0-9]+)?$");
			if (!match.Success) {
				Name = settingsString;
				return;
			}

			Name = match.Groups[1].Value;
			string flags = match.Groups[2].Value;
			if (flags.Contains("W"))
				Weldable = true;
			if (flags.Contains("O"))
				IsOpen = true;
		}
	}
}
