/*
 * The static constructor builds int-to-name maps for every Sfx and Music value once, and AsString
 * returns the stored name. Two enum members sharing a number would make Add throw during type
 * initialisation.
 */
using System.Collections.Generic;
using System;

public static class SfxExtensions
{
	private static Dictionary<int, string> sfxAsStrings;
	private static Dictionary<int, string> musicAsStrings;

	static SfxExtensions()
	{
		sfxAsStrings = new Dictionary<int, string>();
		musicAsStrings = new Dictionary<int, string>();

		foreach (var type in Enum.GetValues(typeof(Sfx)))
		{
			sfxAsStrings.Add((int)type, Enum.GetName(typeof(Sfx), type));
		}

		foreach (var type in Enum.GetValues(typeof(Music)))
		{
			musicAsStrings.Add((int)type, Enum.GetName(typeof(Music), type));
		}
	}

	public static string AsString(this Sfx sfx)
	{
		return sfxAsStrings[(int)sfx];
	}

	public static string AsString(this Music sfx)
	{
		return musicAsStrings[(int)sfx];
	}
}
