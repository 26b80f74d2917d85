/*
 * Maps connection types to localized display text. None, Usb and Bluetooth have their own strings,
 * and any other value falls back to DefaultTranslate.
 */
using System;

using TalteVan.Globals;



namespace TalteVan.Framework.Communication.Desktop
{
	public static class ConnectionTypeExtensions
	{
		public static String Translate(this ConnectionType enumValue)
		{
			switch(enumValue)
			{
				case ConnectionType.None: return Localization.Lang.HH_Enums_ConnectionType_None;
				case ConnectionType.Usb: return Localization.Lang.HH_Enums_ConnectionType_Usb;
				case ConnectionType.Bluetooth: return Localization.Lang.HH_ConnectionType_Bluetooth;
				default: return enumValue.DefaultTranslate();
			}
		}
	}
}
