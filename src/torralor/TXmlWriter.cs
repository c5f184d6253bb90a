/*
 * Writes objects as indented XML to a stream, one element per value. Nesting depth sets a
 * three-space indent per level. A pending newline is held back and emitted only in front of the
 * next string written with a start prefix, so line breaks and indentation depend on the order of
 * SaveObjectStart, value and SaveObjectEnd calls.
 */
using System.IO;
using System.Security;
using System.Text;
using UnityEngine;

namespace torralor
{
	public class TXmlWriter : TWriter
	{
		public int m_iLevel;

		private string m_sLevelStringOffset = string.Empty;
		private bool m_bSkipLevelOffset;
		private string m_sPostValueString = string.Empty;

		public TXmlWriter(Stream xStream) : base(xStream)
		{

		}

		/// <summary>
		/// Maps a few CLR type names to lowercase names such as int and float; other types keep
		/// their short CLR name, and null gives the text null.
		/// </summary>
		public override string GetTypeName(object xObject)
		{
			if (xObject == null)
			{
				return "null";
			}

			string sName = xObject.GetType().Name;
			if (sName == "String")
			{
				return "string";
			}
			else if (sName == "Int32")
			{
				return "int";
			}
			else if (sName == "Boolean")
			{
				return "boolean";
			}
			else if (sName == "Single")
			{
				return "float";
			}
			else if (sName == "DateTime")
			{
				return "dateTime";
			}
			else
			{
				return sName;
			}
		}

		public void SaveRawString(string sText)
		{
			// Written as UTF-8, the encoding XML assumes without a declaration.
			byte[] vBytes = Encoding.UTF8.GetBytes(sText);
			m_xStream.Write(vBytes, 0, vBytes.Length);
		}

		/// <summary>
		/// With bUseStartString, the pending newline and current indent are prepended, or only the
		/// newline once after a name-saved value. In every case the pending string is cleared
		/// afterwards.
		/// </summary>
		public void SaveString(string sText, bool bUseStartString)
		{
			if (bUseStartString)
			{
				if (m_bSkipLevelOffset)
				{
					m_bSkipLevelOffset = false;
					sText = m_sPostValueString + sText;
				}
				else
				{
					sText = m_sPostValueString + m_sLevelStringOffset + sText;
				}
			}

			m_sPostValueString = string.Empty;
			SaveRawString(sText);
		}

		/// <summary>
		/// With bNameSaved, only the escaped value is written, and the next prefixed string skips
		/// its indent so the closing tag stays on the same line. Otherwise a whole element is
		/// written, prefixed only for array items.
		/// </summary>
		public override void SaveObjectStringValue(string sName, string sType, string sValue, bool bNameSaved = false, bool bArray = false)
		{
			if (bNameSaved)
			{
				SaveRawString(SecurityElement.Escape(sValue));
				m_bSkipLevelOffset = true;
				m_sPostValueString = string.Empty;
			}
			else
			{
				string sData = "<" + sName + ">" + SecurityElement.Escape(sValue) +
				"</" + sName + ">";

				SaveString(sData, bNameSaved || bArray);
				m_sPostValueString = "\n";
			}
		}

		/// <summary>
		/// Example: at level 0 the tag is written with no indent, then the level becomes 1 and
		/// children get three spaces.
		/// </summary>
		public override void SaveObjectStart(string sName, string sType)
		{
			m_iLevel++;
			SaveString("<" + sName + ">", true);
			m_sPostValueString = "\n";

			// set string offset
			m_sLevelStringOffset = new string(' ', m_iLevel * 3);
		}

		/// <summary>
		/// Decrementing before writing aligns the closing tag with its opening tag.
		/// </summary>
		public override void SaveObjectEnd(string sName, string sType)
		{
			m_iLevel--;

			// set string offset
			m_sLevelStringOffset = new string(' ', m_iLevel * 3);
			SaveString("</" + sName + ">", true);
			m_sPostValueString = "\n";
		}
	}
}
