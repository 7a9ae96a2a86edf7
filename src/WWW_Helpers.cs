using System;
using System.Collections.Generic;

using HTTP.Zlib;
using UnityEngine;

// Base Credentials Object
public abstract class BSCredentials
{
	public abstract Dictionary<string,string> GetHeaders();
		
	public abstract bool ExternalSource { get; }
	public abstract bool RequiresUserId { get; }
	public abstract bool RequiresUserUniq { get; }

	public override string ToString ()
	{
		Dictionary<string,string> headers = GetHeaders();
			
		string result = "[" + this.GetType().ToString() + " ";
		foreach( KeyValuePair<string,string> header in headers )
		{	
			result += string.Format( "\"{0}: {1}\"  ", header.Key, header.Value );
		}
		result += "]";
			
		return result;
    }
}

// Facebook implementation
public class BSFacebookCredentials : BSCredentials
{
	#region Private Members
	
	private const string HEADER_NAME = "X-Facebook-Token";
	
	private string accessToken;
	
	#endregion
	
	#region Public Interface
	
	public BSFacebookCredentials( string accessToken )
	{
		this.accessToken = accessToken;
	}

	public override bool ExternalSource { get { return true; } }
	public override bool RequiresUserId { get { return true; } }
	public override bool RequiresUserUniq { get { return false; } }
	
	public override Dictionary<string,string> GetHeaders()
	{
		return new Dictionary<string,string>()
		{
			{ HEADER_NAME, accessToken }
		};
	}
	
	#endregion
	
	#region Private Implementation
	
	#endregion
}

public class BSPasswordCredentials : BSCredentials
{
	#region Private Members
	
	private const string HEADER_NAME = "X-Password";
	
	private string hashedPassword;
	
	#endregion
	
	#region Public Interface
	
	public BSPasswordCredentials ( string hashedPassword )
	{
		this.hashedPassword = hashedPassword;
	}

	/// <summary>
	/// Gets the hashed password
	/// </summary>
	/// <value>
	/// Hahsed password.
	/// </value>
	public string HashedPassword { get { return hashedPassword; } }

	/// <summary>
	/// Returns a new object from a raw password.
    /// 
    /// The raw password will be hashed
    /// before being stored on this object
	/// </summary>
	/// <returns>
	/// BSPasswordCredentials object.
	/// </returns>
	/// <param name='rawPassword'>
	/// The raw password.
	/// </param>
	public static BSPasswordCredentials CreateFromRawPassword( string rawPassword )
	{
		System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
		 
		// Setup a space to put the encoded bytes
		byte[] encodedBytes;
		 
		// The password is encoded as UTF8 before hashing.
		System.Text.UTF8Encoding foo = new System.Text.UTF8Encoding();
		 
		// You must pass bytes to the compute hash method.
		encodedBytes = foo.GetBytes( rawPassword );
		 
		// Compute returns an array of encoded bytes.
		encodedBytes = md5.ComputeHash( encodedBytes );
		 
		// Create a StringBuilder object
		System.Text.StringBuilder bldr = new System.Text.StringBuilder();
		 
		// Loop through each byte of the computed hash and append
		// it to the StringBuilder instance as a lower case, 2 character hex string.
		foreach (byte b in encodedBytes) {
			bldr.Append( b.ToString("x2").ToLower() );
		}
		 
		// The string object returned here represents a md5 encoded sequence of hex strings
		string pswrd = bldr.ToString();
		
		return new BSPasswordCredentials( pswrd );
	}

	public override bool ExternalSource { get { return false; } }
	public override bool RequiresUserId { get { return false; } }
	public override bool RequiresUserUniq { get { return true; } }
	
	public override Dictionary<string,string> GetHeaders()
	{
		return new Dictionary<string,string>()
		{
			{ HEADER_NAME, hashedPassword }
		};
	}
	
	#endregion
	
	#region Private Implementation
	
	#endregion
}

  
public class BSError
{
    public enum ErrorType
    {
        Connection = 0,
		
        Application = 1,
	    
        Unknown = 2
    }
	
	#region Private Members
	
	private ErrorType _errorType;
	
	private int _errorCode;
	
	private string _message;
	
	private BSError() {}
	
	#endregion
	
	#region Public Members
	
	/// <summary>
	/// Creates a new BSError instance
	/// </summary>
	/// <param name="errorType">The error type</param>
	/// <param name="message">Message (server response)</param>
	public BSError( ErrorType errorType, string message )
	{
		_errorType = errorType;
		
		_message = message;
	}
	
	/// <summary>
	/// Creates a new BSError instance
	/// </summary>
	/// <param name="errorType">The error type</param>
	/// <param name="errorCode">Error code</param>
	/// <param name="message">Message</param>
	public BSError( BSError.ErrorType errorType, int errorCode, string message )
	{
		_errorType = errorType;
		
		_errorCode = errorCode;
		
		_message = message;
	}
	
	public ErrorType Type { get { return _errorType; } }
	public int ErrorCode { get { return _errorCode; } }
	public string Message { get { return _message ?? string.Empty; } }
	
	public override string ToString ()
    {
		return string.Format ("[BSError: {0} (Type: {1}, Code: {2})", _message, _errorType, _errorCode);
    }
	
	#endregion
}
	
public static class BSErrorMessages
{
	#region Enums
	
	public enum Context
    {
		None,
		Login,
		Register
	}

	#endregion
    
	#region Public Interface
	
	public static string GetErrorMessage( BSError error, Context context )
	{
		// If there is a connection error, notify player
		if( error.Type == BSError.ErrorType.Connection )
		{
			return "Error connecting to server, please try again in a few minutes.";	
		}
		// Something clearly wrong on our side
		else if( error.Type == BSError.ErrorType.Unknown )
		{
			return "An unknown error has occurred, please try again in a few minutes.";		
		}
		
		// Otherwise was error in model, translate to hugely helpful error message
		switch( context )
		{
			case Context.None:
				return "An unknown error has occurred, please try again in a few minutes.";
				
			case Context.Login:
				
				break;
				
			case Context.Register:
				
				break;
		}

		// Returns nothing, but should not get here
		return string.Empty;
	}

	#endregion
}


public static class BSUtil
{
	public static string PackData( byte[] data )
	{
		byte[] paramsData = CompressData( data );
		string paramsString = System.Convert.ToBase64String( paramsData );
		
		return paramsString;
	}
	
	public static byte[] UnpackData( string dataString )
	{
		byte[] compressedData = System.Convert.FromBase64String( dataString );
		byte[] data = DecompressData( compressedData );
		
		return data;
	}

	/// <summary>
	/// GZip compress a byte array to a a byte array
	/// </summary>
	/// <returns>
	/// Compressed bytes.
	/// </returns>
	/// <param name='input'>
	/// Uncompressed bytes.
	/// </param>
	private static byte[] CompressData( byte[] input )
	{
		using( System.IO.MemoryStream outData = new System.IO.MemoryStream( ) )
		{
			using( GZipStream zipStream = new GZipStream( outData, CompressionMode.Compress, true ) )
			{
				zipStream.Write( input, 0, input.Length );
			}
			
			outData.Seek( 0, System.IO.SeekOrigin.Begin );
			
			byte[] outBytes = new byte[ outData.Length ];
			outData.Read( outBytes, 0, (int)outData.Length );
			
			return outBytes;
		}
	}
	
	/// <summary>
	/// GZip decompress a byte array to a byte array
	/// </summary>
	/// <returns>
	/// Uncompressed bytes.
	/// </returns>
	/// <param name='input'>
	/// Compressed bytes.
	/// </param>
	private static byte[] DecompressData( byte[] input )
	{
		using( System.IO.MemoryStream inData = new System.IO.MemoryStream( input ) )
		{
			using( System.IO.MemoryStream outData = new System.IO.MemoryStream( ) )
			{
				using( GZipStream zipStream = new GZipStream( inData, CompressionMode.Decompress, true ) )
				{	
					byte[] block = new byte[4096];
					
					int bytesRead = 0;
					do
					{
						bytesRead = zipStream.Read( block, 0, 4096 );
						if( bytesRead > 0  )
						{
							outData.Write( block, 0, bytesRead );
						}
					}
					while( bytesRead > 0 );
				}
				
				outData.Seek( 0, System.IO.SeekOrigin.Begin );
				
				byte[] outBytes = new byte[ outData.Length ];
				outData.Read( outBytes, 0, (int)outData.Length );
				
				return outBytes;		
			}
		}
	}
}
