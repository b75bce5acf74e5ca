/*
 * Keeps a string only as AES ciphertext in memory, under the key and IV held by the instance's own
 * RijndaelManaged object. The value enters through setData or a setData message. It leaves through
 * getData or a getData message. Each path encrypts or decrypts the whole string with the two
 * static helpers. The constructor merges in a data child, encrypts that child's text, blanks the
 * text and sends the child a setAlive message with alive set to false.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using DeepThought;

public class EncryptedNeuron : Neuron {

	/// <summary>
	/// Supplies the key and IV for every call; another instance has its own and cannot read this
	/// ciphertext.
	/// </summary>
	private RijndaelManaged rijndael;
	private byte[] encrypted;
	
	public EncryptedNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{

		rijndael = new RijndaelManaged();
		
		merge("<Neuron><Neuron name=\"data\" value=\"\" /></Neuron>");
		encrypted = encryptStringToBytes_AES(getNeuron("data").getValue().getText(), rijndael.Key,rijndael.IV);
		getNeuron("data").getValue().setText(string.Empty);
		getNeuron("data").message("<Neuron name=\"setAlive\" alive=\"false\" />");
	}
	
	public override void onMessage (Neuron messageItem, Neuron resultItem)
	{
		base.onMessage (messageItem, resultItem);
		
		// Base handling runs first; only setData and getData messages get extra treatment.
		if(messageItem.getName() == "setData")
		{
			encrypted = encryptStringToBytes_AES(messageItem.getChild("data").getValue().getText(), rijndael.Key, rijndael.IV);
		}
		else if (messageItem.getName() == "getData")
		{
			// Answers by merging into the result node a data child whose value is the decrypted
			// text, escaped so that markup in it stays text.
			resultItem.merge("<Neuron><Neuron name=\"data\" value=\"" + System.Security.SecurityElement.Escape(decryptStringFromBytes_AES(encrypted,rijndael.Key,rijndael.IV)) + "\" /></Neuron>");
		}
		
	}
	
	public void setData (string data)
    {
		encrypted = encryptStringToBytes_AES(data,rijndael.Key,rijndael.IV);
	}
	
	public string getData ()
    {
		return decryptStringFromBytes_AES(encrypted,rijndael.Key,rijndael.IV);
	}
	
	/// <summary>
	/// Encrypts with the given key and IV using the RijndaelManaged defaults, CBC mode and PKCS7
	/// padding. Empty text gives one padded block. Null text, or a null or empty key or IV, throws
	/// ArgumentNullException.
	/// </summary>
	static byte[] encryptStringToBytes_AES(string plainText, byte[] Key, byte[] IV)
    {
        if (plainText == null)
        {
			throw new ArgumentNullException("plainText");
		}
		if (Key == null || Key.Length <= 0)
        {
			throw new ArgumentNullException("Key");
		}
		if (IV == null || IV.Length <= 0)
        {
			throw new ArgumentNullException("Key");
		}
		
		MemoryStream msEncrypt = null;
		CryptoStream csEncrypt = null;
		StreamWriter swEncrypt = null;
		RijndaelManaged rijAlg = null;
		byte[] encrypted;

		try
        {
			// Create an RijndaelManaged object
			// with the specified key and IV.
			rijAlg = new RijndaelManaged();
			rijAlg.Key = Key;
			rijAlg.IV = IV;
			// Create an encryptor to perform the stream transform.
			ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);
			
			// Create the streams used for encryption.
			msEncrypt = new MemoryStream();
			csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
			swEncrypt = new StreamWriter(csEncrypt);
			//Write all data to the stream.
			swEncrypt.Write(plainText);
		}
		finally
        {
			// The writer must close first: this flushes its text into the CryptoStream, and
			// closing that writes the final padded block. ToArray still works on a closed
			// MemoryStream, which is why it is read after this block.
			if (swEncrypt != null)
			{
				swEncrypt.Close();
            }
			if (csEncrypt != null)
			{
				csEncrypt.Close();
            }
			if (msEncrypt != null)
			{
				msEncrypt.Close();
            }
            if (rijAlg != null)
			{
				rijAlg.Clear();
			}
        }
		
		// Return the encrypted bytes from the memory stream.
		encrypted = msEncrypt.ToArray();
		
		return encrypted;
		
	}

	/// <summary>
	/// Reverses encryptStringToBytes_AES; the bytes must come from it with the same key and IV.
	/// Null or empty ciphertext, key or IV throws ArgumentNullException.
	/// </summary>
	static string decryptStringFromBytes_AES(byte[] cipherText, byte[] Key, byte[] IV)
    {
		// Check arguments.
		if (cipherText == null || cipherText.Length <= 0)
        {
			throw new ArgumentNullException("cipherText");
		}
		if (Key == null || Key.Length <= 0)
		{
			throw new ArgumentNullException("Key");
		}
		if (IV == null || IV.Length <= 0)
		{
			throw new ArgumentNullException("Key");
		}
		
		// Declare the streams used
		// to decrypt to an in memory
		// array of bytes.
		MemoryStream msDecrypt = null;
		CryptoStream csDecrypt = null;
		StreamReader srDecrypt = null;
		
		// Declare the RijndaelManaged object
		// used to decrypt the data.
		RijndaelManaged rijAlg = null;
		// Declare the string used to hold
		// the decrypted text.
		string plaintext = null;
		
		try
        {
			// Create a RijndaelManaged object
			// with the specified key and IV.
			rijAlg = new RijndaelManaged();
			rijAlg.Key = Key;
			rijAlg.IV = IV;
			// Create a decrytor to perform the stream transform.
			ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key,rijAlg.IV);
			
			// Create the streams used for decryption.
			msDecrypt = new MemoryStream(cipherText);
			csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
			srDecrypt = new StreamReader(csDecrypt);
			
			// Read the decrypted bytes from the decrypting stream
			// and place them in a string.
			plaintext = srDecrypt.ReadToEnd();
			
		}
		finally
        {
			// Clean things up.
			
			// Close the streams.
			if (srDecrypt != null)
			{
				// Closing the reader also closes the streams beneath it, so the later Close calls
				// act on streams that are already closed.
				srDecrypt.Close();
            }
			
			if (csDecrypt != null)
			{
				csDecrypt.Close();
            }
			
			if (msDecrypt != null)
			{
				msDecrypt.Close();
            }
			
			// Clear the RijndaelManaged object.
			if (rijAlg != null)
			{
				rijAlg.Clear();
			}
			
		}
		
		return plaintext;
		
	}
}
