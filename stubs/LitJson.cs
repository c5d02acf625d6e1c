// Stand-in for LitJson (not served by NuGet): the JsonWriter that MyJsonWriter
// extends, writing compact JSON text into a StringBuilder, and JsonMapper.ToJson
// handing on to System.Text.Json with public fields included.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace LitJson
{
	public class JsonWriter
	{
		private StringBuilder sb;
		// one entry per open object or array: whether it holds a member yet
		private Stack<bool> hasMember = new Stack<bool>();
		private bool afterPropertyName = false;

		public JsonWriter (StringBuilder sb) {
			this.sb = sb;
		}

		// a comma before every member but the first, none after a property name
		private void BeginValue () {
			if (afterPropertyName) {
				afterPropertyName = false;
				return;
			}
			if (hasMember.Count > 0) {
				if (hasMember.Pop())
					sb.Append(',');
				hasMember.Push(true);
			}
		}

		public virtual void WriteObjectStart () {
			BeginValue();
			sb.Append('{');
			hasMember.Push(false);
		}

		public virtual void WriteObjectEnd () {
			hasMember.Pop();
			sb.Append('}');
		}

		public virtual void WriteArrayStart () {
			BeginValue();
			sb.Append('[');
			hasMember.Push(false);
		}

		public virtual void WriteArrayEnd () {
			hasMember.Pop();
			sb.Append(']');
		}

		public virtual void WritePropertyName (string name) {
			BeginValue();
			sb.Append(JsonSerializer.Serialize(name));
			sb.Append(':');
			afterPropertyName = true;
		}

		public virtual void Write (double number) {
			BeginValue();
			string str = number.ToString("R", CultureInfo.InvariantCulture);
			sb.Append(str);
			// as LitJson does, a whole number still reads as a double
			if (str.IndexOf('.') == -1 && str.IndexOf('E') == -1)
				sb.Append(".0");
		}
	}

	public static class JsonMapper
	{
		private static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static string ToJson (object obj) {
			return JsonSerializer.Serialize(obj, obj.GetType(), options);
		}
	}
}
