// Stand-in for the game's server: listens on 127.0.0.1, decrypts each request as APIManager encrypts it, answers encrypted.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Program
    {
        // The key APIManager passes to AES_encrypt/AES_decrypt (UTF-8, 32 bytes); the IV is 16 zero bytes.
        public const string Key = "YOUR_32_BYTE_AES_KEY_PLACEHOLDER";

        static readonly Regex ApiPath = new Regex("^/api3/([^/]+)/index/format/jsonwenee/?$");

        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer <port> [data.json]");
                return 2;
            }
            var store = Store.Load(args.Length > 1 ? args[1] : null);

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("game server stand-in listening on http://127.0.0.1:" + port + "/");

            // One request at a time: the store needs no locking.
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try { Handle(ctx, store); }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    try { Reply(ctx, 500, "server error"); } catch { }
                }
            }
        }

        static void Handle(HttpListenerContext ctx, Store store)
        {
            Match m = ApiPath.Match(ctx.Request.Url.AbsolutePath);
            if (!m.Success) { Reply(ctx, 404, "not found"); return; }
            if (ctx.Request.HttpMethod != "POST") { Reply(ctx, 405, "POST only"); return; }

            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            JObject request;
            try { request = JObject.Parse(Decrypt(body.Trim())); }
            catch (Exception e)
            {
                Console.WriteLine("bad request to " + m.Groups[1].Value + ": " + e.Message);
                Reply(ctx, 400, "bad request");
                return;
            }

            string api = m.Groups[1].Value;
            JObject answer = store.Answer(api, request);
            string shown = request.ToString(Newtonsoft.Json.Formatting.None);
            Console.WriteLine(api + " " + (shown.Length > 200 ? shown.Substring(0, 200) + "..." : shown));
            Reply(ctx, 200, Encrypt(answer.ToString(Newtonsoft.Json.Formatting.None)));
        }

        static void Reply(HttpListenerContext ctx, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/plain; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        static Aes Cipher()
        {
            Aes aes = Aes.Create();
            aes.KeySize = 256;
            aes.BlockSize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Encoding.UTF8.GetBytes(Key);
            aes.IV = new byte[16];
            return aes;
        }

        // As APIManager.AES_encrypt: UTF-8 text, AES-256-CBC, PKCS7, zero IV, then base64.
        public static string Encrypt(string text)
        {
            using (Aes aes = Cipher())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        // As APIManager.AES_decrypt.
        public static string Decrypt(string base64)
        {
            using (Aes aes = Cipher())
            {
                byte[] cipher = Convert.FromBase64String(base64);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }
}
