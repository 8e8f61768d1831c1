namespace LitJson
{
	/// <summary>
	/// The tokens of the JSON grammar, named in JsonException's messages.
	/// </summary>
	internal enum ParserToken
	{
		None,
		Value,
		End
	}

	/// <summary>
	/// A field or property of a mapped type.
	/// </summary>
	internal struct PropertyMetadata
	{
		public System.Reflection.MemberInfo Info;
		public bool IsField;
		public System.Type Type;
	}
}
