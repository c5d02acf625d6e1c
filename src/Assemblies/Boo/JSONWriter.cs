/// <summary>
/// Extends LitJson's JsonWriter so Unity vectors are written as JSON number arrays, with overloads
/// that write a property name first. ToStringJsonWriter keeps its own StringBuilder so callers can
/// read back the text written so far.
/// </summary>
[System.Serializable]
public class MyJsonWriter : LitJson.JsonWriter
{
	public MyJsonWriter(System.Text.StringBuilder sb) : base(sb)
	{
	}
	public virtual void Write(UnityEngine.Vector3 v)
	{
		// A vector is written as a bare array, for example [x, y, z].
		WriteArrayStart();
		base.Write(v.x);
		base.Write(v.y);
		base.Write(v.z);
		WriteArrayEnd();
	}
	public virtual void Write(UnityEngine.Vector2 v)
	{
		WriteArrayStart();
		base.Write(v.x);
		base.Write(v.y);
		WriteArrayEnd();
	}
	public virtual void Write(string prop, UnityEngine.Vector3 v)
	{
		// Writes a property name, which JSON allows only while an object is open.
		WritePropertyName(prop);
		Write(v);
	}
	public virtual void Write(string prop, UnityEngine.Vector2 v)
	{
		WritePropertyName(prop);
		Write(v);
	}
	public virtual void Write(string prop, float v)
	{
		WritePropertyName(prop);
		base.Write(v);
	}
}
[System.Serializable]
public class ToStringJsonWriter : MyJsonWriter
{
	private object sb;
	public ToStringJsonWriter() : this(new System.Text.StringBuilder())
	{
	}
	private ToStringJsonWriter(System.Text.StringBuilder sb) : base(sb)
	{
		this.sb = sb;
	}
	/// <summary>
	/// Returns whatever text has been written so far, whether or not the document is finished.
	/// </summary>
	public virtual string  GetString()
	{
		return sb.ToString();
	}
}
