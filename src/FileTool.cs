/*
 * Static helpers for file IO, MD5 hashing and DES encryption. Most IO methods catch their own
 * exceptions and return empty, null or nothing, so callers see failure only as missing data; two
 * readers append the error to the text field on AliYunManager. String encryption uses one static
 * key as both key and IV and stores the ciphertext as uppercase hex. EncryptCreateFile and
 * DecodeLoadFileJson pair this with the text writer and reader, and EncryptFile and DecryptFile do
 * the same for raw bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 文件工具类
/// </summary>
public static class FileTool
{
    //加密密钥
    private static string key = "CHANGEME";

    /// <summary>
    /// 将字符串写入文件
    /// </summary>
    /// <param name="path">相对路径</param>
    /// <param name="info">需要写入的字符串</param>
    public static void CreateFile(string path, string info)
    {
        // Parent folders are created first. Any failure is ignored, and nothing is written.
        try
        {
            CreateDirtory(path);
            File.WriteAllText(path, info);
        }
        catch
        {

        }
    }
    /// <summary>
    /// 将字节数组写入文件
    /// </summary>
    /// <param name="info">需要写入的字节数组</param>
    /// <param name="path">相对路径</param>
    public static void CreateFile(string path, byte[] info)
    {
        try
        {
            CreateDirtory(path);
            File.WriteAllBytes(path, info);
        }
        catch
        {

        }
    }

    /// <summary>
    /// 以字节数组读取文件
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static Byte[] ReadFile(String path)
    {
        // Stays null when the file is missing or the read fails.
        Byte[] info = null;
        try
        {
            if (File.Exists(path))
            {
                info = File.ReadAllBytes(path);
            }
        }
        catch (Exception exp)
        {
            Singleton<AliYunManager>.Instance.outPut.text += exp;
        }
        return info;
    }

    /// <summary>
    /// 将json加密后写入文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="info"></param>
    public static void EncryptCreateFile(string path, string info)
    {
        CreateDirtory(path);
        // The file holds the hex text, which DecodeLoadFileJson reads back.
        info = EncryptString(info);
        CreateFile(path, info);
    }


    public static string DecodeLoadFileJson(string path)
    {
        // A missing or empty file gives an empty string without decrypting. DecryptString errors
        // are not caught here.
        string param = string.Empty;
        string jsonstr = LoadFile(path);
        if (jsonstr != string.Empty)
        {
            param = DecryptString(jsonstr);
        }
        return param;
    }

    public static string LoadFile(string path)
    {
        string str = string.Empty;
        try
        {
            if (File.Exists(path))
            {
                str = File.ReadAllText(path);
            }
        }
        catch (Exception exp)
        {
            Singleton<AliYunManager>.Instance.outPut.text += exp;
        }
        return str;
    }


    public static void DeleteFile(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch
        {

        }
    }

    public static void DeleteDirectory(string path)
    {
        try
        {
            UnityEngine.Debug.LogError(Directory.Exists(path));
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
        catch
        {

        }
    }

    public static JsonData LoadFileData(string path)
    {
        // On any exception the text goes to RunWithUnity's display and null is returned.
        JsonData _data = null;
        try
        {
            string jsonstr = LoadFile(path);
            _data = JsonMapper.ToObject(jsonstr);
        }
        catch (Exception e)
        {
            RunWithUnity.GetInstance().DisPlay(e.ToString());
        }
        return _data;
    }

    public static void CreateDirtory(string path)
    {
        try
        {
            if (!File.Exists(path))
            {
                // Every segment but the last is treated as a folder and created in order; the last
                // is taken as the file name. For example, "a/b/c.txt" creates "a/" and then
                // "a/b/". Only '/' separates segments, and each segment is trimmed.
                string[] str = path.Split('/');
                string strFile = string.Empty;
                for (int i = 0; i < str.Length - 1; i++)
                {
                    strFile += str[i].Trim() + "/";
                    if (!Directory.Exists(strFile))
                    {
                        Directory.CreateDirectory(strFile);
                    }
                }
            }
        }
        catch
        {

        }
    }

    public static bool BoolExistFile(string name)
    {
        bool b = false;
        try
        {
            if (File.Exists(name))
            {
                b = true;
            }
        }
        catch
        {
            b = false;
        }
        return b;
    }


    /// <summary>
    /// 计算文件的MD5值
    /// </summary>
    public static string ComputeContentMd5(string inputFile)
    {
        // Returns 32 lowercase hex digits. Any IO error is thrown again to the caller.
        string param = string.Empty;
        try
        {
            using (FileStream fs = File.Open(inputFile, FileMode.Open))
            {
                //计算MD5值
                using (MD5 md5 = MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(fs);
                    StringBuilder sb = new StringBuilder();
                    foreach (var item in hash)
                    {
                        sb.Append(item.ToString("x2"));
                    }
                    param = sb.ToString();
                }
            }
        }
        catch (Exception exp)
        {
            throw exp;
        }
        return param;
    }

    public static string ComputeContentMd5(Stream inputStream)
    {
        // Hashes from the stream's current position to its end.
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(inputStream);
            StringBuilder sb = new StringBuilder();
            foreach (var item in hash)
            {
                sb.Append(item.ToString("x2"));
            }

            return sb.ToString();
        }
    }

    public static string ComputeStringMd5(string content)
    {
        using (MD5 md5 = MD5.Create())
        {
            // Hashes the UTF-8 bytes of the text, as lowercase hex.
            var bytes = Encoding.GetEncoding("utf-8").GetBytes(content);
            byte[] hash = md5.ComputeHash(bytes);
            StringBuilder sb = new StringBuilder();
            foreach (var item in hash)
            {
                sb.Append(item.ToString("x2"));
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// 加密json
    /// </summary>
    /// <param name="pToEncrypt"></param>
    /// <returns></returns>
    public static string EncryptString(string pToEncrypt)
    {
        // Key and IV both come from the UTF-8 bytes of key, which DES needs to be exactly 8 bytes.
        // The default mode is CBC with PKCS7 padding, so 5 input bytes pad to 8 and become 16 hex
        // characters.
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();

        byte[] inputByteArray = Encoding.UTF8.GetBytes(pToEncrypt);

        des.Key = Encoding.UTF8.GetBytes(key);
        des.IV = Encoding.UTF8.GetBytes(key);

        MemoryStream ms = new MemoryStream();

        CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);

        cs.Write(inputByteArray, 0, inputByteArray.Length);

        cs.FlushFinalBlock();

        StringBuilder ret = new StringBuilder();

        foreach (byte b in ms.ToArray())
        {
            // Uppercase hex, two characters per byte. DecryptString parses either case.
            ret.AppendFormat("{0:X2}", b);
        }

        ret.ToString();

        return ret.ToString();
    }

    /// <summary>
    /// 解密json
    /// </summary>
    /// <param name="pToDecrypt"></param>
    /// <returns></returns>
    public static string DecryptString(string pToDecrypt)
    {
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();

        // Each pair of characters becomes one byte: "0A1F" gives 0x0A and 0x1F. A trailing odd
        // character is skipped, and non-hex characters make Convert throw.
        byte[] inputByteArray = new byte[pToDecrypt.Length / 2];

        for (int x = 0; x < pToDecrypt.Length / 2; x++)
        {
            int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
            inputByteArray[x] = (byte)i;
        }

        des.Key = Encoding.UTF8.GetBytes(key);
        des.IV = Encoding.UTF8.GetBytes(key);
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
        cs.Write(inputByteArray, 0, inputByteArray.Length);
        // Removes the padding and throws if the data was not encrypted with the same key.
        cs.FlushFinalBlock();
        StringBuilder ret = new StringBuilder();

        return System.Text.Encoding.UTF8.GetString(ms.ToArray());
    }

    /// <summary>
    /// 加密文件
    /// </summary>
    /// <param name="oldPath"></param>
    /// <param name="newPath"></param>
    public static void EncryptFile(string oldPath, string newPath)
    {
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        // The whole file is read into memory and encrypted with the same key and IV as the
        // strings.
        byte[] inputByteArray = ReadFileAsBytes(oldPath);
        des.Key = Encoding.UTF8.GetBytes(key);
        des.IV = Encoding.UTF8.GetBytes(key);
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
        cs.Write(inputByteArray, 0, inputByteArray.Length);
        cs.FlushFinalBlock();
        try
        {
            // Creates or overwrites newPath. Write failures are ignored.
            using (FileStream fs = System.IO.File.Create(newPath))
            {
                //将字符串写入文件
                ms.WriteTo(fs);
            }
        }
        catch 
        {

        }
    }

    /// <summary>
    /// 解密文件
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static byte[] DecryptFile(string filePath)
    {
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        // Reverses EncryptFile and returns the plain bytes instead of writing them to a file.
        byte[] inputByteArray = ReadFileAsBytes(filePath);
        des.Key = Encoding.UTF8.GetBytes(key);
        des.IV = Encoding.UTF8.GetBytes(key);
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
        cs.Write(inputByteArray, 0, inputByteArray.Length);
        cs.FlushFinalBlock();
        StringBuilder ret = new StringBuilder();

        return ms.ToArray();
    }
    /// <summary>
    /// 解密文件2 字节数组
    /// </summary>
    /// <param name="fileContent"></param>
    /// <returns></returns>
    public static byte[] DecryptFile(byte[] fileContent)
    {
        // Same as the path version, but for bytes already in memory.
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        des.Key = Encoding.UTF8.GetBytes(key);
        des.IV = Encoding.UTF8.GetBytes(key);
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
        cs.Write(fileContent, 0, fileContent.Length);
        cs.FlushFinalBlock();
        StringBuilder ret = new StringBuilder();

        return ms.ToArray();
    }

    /// <summary>
    /// Returns null on any open or read failure, and reads with a single Read call.
    /// </summary>
    private static byte[] ReadFileAsBytes(string filePath)
    {
        try
        {
            using (var sourceStream = System.IO.File.OpenRead(filePath))
            using (var reader = new BinaryReader(sourceStream))
            {
                var array = new byte[sourceStream.Length];
                reader.Read(array, 0, array.Length);
                return array;
            }
        }
        catch
        {
            return null;
        }
    }
}
