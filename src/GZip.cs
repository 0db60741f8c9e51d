/*
 * Returns the response body of a WWW request only when its Content-Encoding header is not exactly
 * "gzip" and the body starts with the gzip magic bytes 0x1f 0x8b; in every other case it returns
 * null.
 */
using UnityEngine;

public class GZip
{
    public static byte[] check(WWW www)
    {
        byte[] retBytes = null;
        bool isGZip = false;

        string _typeValue;
        if (www.responseHeaders.TryGetValue("CONTENT-ENCODING", out _typeValue))
        {
            isGZip = _typeValue.Equals("gzip");
        }

        if (!isGZip)
        {
            byte[] bytes = www.bytes;
            if(bytes != null && bytes.Length >= 2 && bytes[0] == 0x1f && bytes[1] == 0x8b)
            {
                retBytes = bytes;
            }
        }

        return retBytes;
    }    
}
