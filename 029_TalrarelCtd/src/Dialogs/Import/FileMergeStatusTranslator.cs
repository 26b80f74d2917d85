/*
 * Maps each import merge status value to its localized display text through an extension method,
 * so callers can write status.Translate().
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.Dialogs.Import
{
	public static class FileMergeStatusTranslator
	{
		public static String Translate( this FileMergeStatus enumValue )
		{
			switch( enumValue )
			{
				case FileMergeStatus.Undetermined:
					return Lang.Dialogs_Import_FileMergeStatus_Undetermined;
				case FileMergeStatus.New:
					return Lang.Dialogs_Import_FileMergeStatus_New;
				case FileMergeStatus.Existing:
					return Lang.Dialogs_Import_FileMergeStatus_Existing;
				case FileMergeStatus.ExistingWithDifferentRaw:
					return Lang.Dialogs_Import_FileMergeStatus_ExistingWithDifferentRaw;
				// Any value not listed above falls back to its enum member name, or to its number
				// if it matches no member, instead of throwing.
				default:
					return enumValue.ToString();
			}
		}
	}
}
