namespace BelbeTia.Core
{
	/// <summary>The formats <see cref="Serializer"/> writes and reads.</summary>
	public enum SerializerMethod
	{
		BINARY,
		XML
	}
}
