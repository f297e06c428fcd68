/*
 * Renders a ServiceEndpoint for diagnostics as five indented lines, each ending in a line break. A
 * null endpoint, address, binding or contract is tolerated and printed as an empty value.
 */
using System;
using System.Linq;
using System.Text;
using System.ServiceModel.Description;

namespace Galviro.Logging.Facade.Config
{
	public static class Extensions
	{
		#region ServiceEndpoint

		public static string SafeToString(this ServiceEndpoint from, int indentSize)
		{
			// An indentSize of 4 puts four spaces before each line; a negative value makes PadLeft
			// throw.
			string indent = string.Empty.PadLeft(indentSize);

			StringBuilder sb = new StringBuilder();
			if (from == null)
				sb.AppendFormat("{0}ServiceEndpoint is null", indent);
			else
			{
				sb.AppendFormat("{0}Name={1}\r\n", indent, from.Name);
				sb.AppendFormat("{0}Address.Uri={1}\r\n", indent, from.Address != null ? from.Address.Uri : null);
				sb.AppendFormat("{0}Binding.Name={1}\r\n", indent, from.Binding != null ? from.Binding.Name : null);
				sb.AppendFormat("{0}Contract.Name={1}\r\n", indent, from.Contract != null ? from.Contract.Name : null);
				sb.AppendFormat("{0}ListenUri={1}\r\n", indent, from.ListenUri);
			}

			return sb.ToString();
		}

		#endregion
	}
}
