/*
 * Turns RTF into plain text with Itenso.Rtf: the text is parsed into a group tree, which a text
 * converter then interprets with hidden text left out. Null or empty input gives an empty string.
 */
using System;
using Itenso.Rtf;
using Itenso.Rtf.Converter.Text;
using Itenso.Rtf.Parser;
using Itenso.Rtf.Support;

namespace App
{
	public static class RtfTextExtractor
	{
		public static string ExtractPlainText(string rtfText)
		{
			if (string.IsNullOrEmpty(rtfText))
			{
				return string.Empty;
			}

			bool isStructureInvalid;
			IRtfGroup rtfStructure = ParseRtf(rtfText, out isStructureInvalid);
			// Malformed RTF structure is returned as is, so the caller still gets the raw text;
			// other parse errors are logged and give a null tree, which ConvertToText turns into
			// an empty string.
			if (isStructureInvalid)
			{
				return rtfText;
			}

			return ConvertToText(rtfStructure);
		}

		private static string ConvertToText(IRtfGroup rtfStructure)
		{
			if (rtfStructure == null)
			{
				return string.Empty;
			}

			try
			{
				var textConverter = new RtfTextConverter(new RtfTextConvertSettings { IsShowHiddenText = false });
				RtfInterpreterTool.Interpret(rtfStructure, new IRtfInterpreterListener[] { null, textConverter, null });
				return textConverter.PlainText;
			}
			catch (Exception ex)
			{
				Logger.HandleError(ex);
				// A conversion failure is logged and returns null, unlike the empty string used
				// for a missing tree.
				return null;
			}
		}

		private static IRtfGroup ParseRtf(string rtfText, out bool isStructureInvalid)
		{
			IRtfGroup rtfStructure;
			try
			{
				var structureBuilder = new RtfParserListenerStructureBuilder();
				var parser = new RtfParser(structureBuilder);
				parser.IgnoreContentAfterRootGroup = true;
				if (!string.IsNullOrEmpty(rtfText))
				{
					parser.Parse(new RtfSource(rtfText));
				}
				rtfStructure = structureBuilder.StructureRoot;
			}
			catch (RtfStructureException)
			{
				isStructureInvalid = true;
				return null;
			}
			catch (Exception ex)
			{
				Logger.HandleError(ex);
				isStructureInvalid = false;
				return null;
			}

			isStructureInvalid = false;
			return rtfStructure;
		}
	}
}
