/*
 * Exception for bzip2 errors, built on SharpZipBaseException with the usual constructors,
 * including the protected one used for deserialization.
 */
using System;
using ICSharpCode.SharpZipLib;
[Serializable]
public class BZip2Exception : SharpZipBaseException
{
	protected BZip2Exception(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		: base(info, context)
	{
	}
	
	public BZip2Exception()
	{}
	
	public BZip2Exception( string message) : base(message)
	{}
	
	public BZip2Exception( string message, Exception exception) : base(message, exception)
	{}
}
