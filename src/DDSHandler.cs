/*
 * Reads DDS texture files from disk or from a byte array, splits the fixed 128-byte header from
 * the pixel data, and takes the width, the height and a DXT1 or DXT5 format from header bytes.
 * DDSInfo carries only these header facts, and DDSInfoAndData adds the bytes that follow the
 * header.
 */
using System.IO;
using UnityEngine;

public class DDSInfoAndData
{
    public byte[] imageDataBytes;

    public int width;
    public int height;

    public TextureFormat format;

    public DDSInfoAndData(int w, int h, TextureFormat f, byte[] b)
    {
        width = w;
        height = h;
        format = f;
        imageDataBytes = b;
    }
}

public class DDSInfo
{
    public int width;
    public int height;

    public TextureFormat format;

    public DDSInfo(int w, int h, TextureFormat f)
    {
        width = w;
        height = h;
        format = f;
    }
}

public static class DDSHandler
{
    public static byte[] ReadDDSFile(string path)
    {
        return File.ReadAllBytes(path);
    }

    public static byte[] ReadDDSImageData(string path)
    {
        byte[] data;

        var ddsHeaderBytesSize = 128;

        using (var ddsFileStream = new FileStream(path, FileMode.Open))
        {
            // Skips the header, so the number of bytes read is the file length minus 128.
            ddsFileStream.Position = ddsHeaderBytesSize;

            using (var reader = new BinaryReader(ddsFileStream))
            {
                data = reader.ReadBytes((int) ddsFileStream.Length - ddsHeaderBytesSize);
            }
        }

        return data;
    }


    public static byte[] ReadDDSFileHeader(string path)
    {
        // https://docs.microsoft.com/en-us/windows/win32/direct3ddds/dx-graphics-dds-pguide
        // dds header size is fixed to 128 bytes

        byte[] ret;

        var ddsHeaderBytesSize = 128;

        using (var ddsFileStream = new FileStream(path, FileMode.Open))
        {
            using (var reader = new BinaryReader(ddsFileStream))
            {
                ret = reader.ReadBytes(ddsHeaderBytesSize);
            }
        }

        return ret;
    }

    public static DDSInfo GetDDSInfoFromBytes(byte[] ddsHeaderBytes)
    {
        // Combines bytes 84 to 87 with byte 84 as the most significant, giving one integer that is
        // compared with the two constants below.
        int pfFourCCValueInt = 16777216 * ddsHeaderBytes[84] 
                               + 65536 * ddsHeaderBytes[85] 
                               + 256 * ddsHeaderBytes[86] 
                               + ddsHeaderBytes[87];
        
        TextureFormat tformat;
        if (pfFourCCValueInt == 1146639413)
        {
            tformat = TextureFormat.DXT5;
        }
        else if (pfFourCCValueInt == 1146639409)
        {
            tformat = TextureFormat.DXT1;
        }
        else
        {
            // Any value other than the two matched above also falls back to DXT1.
            tformat = TextureFormat.DXT1;
        }

        // Each dimension is read from two little-endian bytes, so it covers 0 to 65535; for
        // example, byte 12 = 0 and byte 13 = 4 give a height of 1024.
        int height = ddsHeaderBytes[13] * 256 + ddsHeaderBytes[12];
        int width = ddsHeaderBytes[17] * 256 + ddsHeaderBytes[16];
        
        return new DDSInfo(width, height, tformat);
    }

    public static DDSInfo ReadDDSInfoFromFile(string path)
    {
        byte[] ddsHeaderBytes = ReadDDSFileHeader(path);
        return GetDDSInfoFromBytes(ddsHeaderBytes);
    }

    public static DDSInfoAndData GetDDSInfoAndDataFromBytes(byte[] ddsAllBytes)
    {
        int ddsHeaderBytesSize = 128;
        // An array shorter than 128 bytes gives a negative size, and the allocation throws.
        int size = ddsAllBytes.Length - ddsHeaderBytesSize;
        byte[] imageBytes = new byte[size];
        System.Buffer.BlockCopy(ddsAllBytes, ddsHeaderBytesSize, imageBytes, 0, size);
        
        // The whole array is passed because the header fields sit at fixed offsets from its start.
        DDSInfo info = DDSHandler.GetDDSInfoFromBytes(ddsAllBytes);

        return new DDSInfoAndData(info.width, info.height, info.format, imageBytes);
    }
    
    public static DDSInfoAndData ReadDDSInfoAndDataFromFile(string path)
    {
        var data = File.ReadAllBytes(path);
        return GetDDSInfoAndDataFromBytes(data);
    }
}
