/*
 * Packs a session token and the technician's name and organisation into one command-line-safe
 * argument for a relaunch and unpacks it again. Encode builds a JSON object with three keys and
 * Base64-encodes its UTF-8 bytes; TryDecode reverses each step and reports false instead of
 * throwing. A decode succeeds only when the token is 32 lowercase hex characters; name and org
 * default to empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;

namespace RemoteSupport.Agent.Features {

    // One ready session: everything the relaunch needs.
    internal sealed class ResumeInfo {
        public string Token;
        public string TechName;
        public string TechOrg;
    }

    // The argument a relaunch is started with. Base64 of UTF-8 JSON, because
    // whatever a technician types as a name can contain quotes and spaces,
    // and a raw command string would be word-split on the way.
    internal static class ResumeArgs {

        public static string Encode(ResumeInfo info) {
            // A null token is serialised as JSON null, which TryDecode then rejects because it is
            // not a string.
            var obj = new Dictionary<string, object> {
                { "token", info.Token },
                { "name",  info.TechName ?? "" },
                { "org",   info.TechOrg ?? "" },
            };
            var json = new JavaScriptSerializer().Serialize(obj);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        }

        // False on any malformation, rather than an exception.
        public static bool TryDecode(string arg, out ResumeInfo info) {
            info = null;
            if (string.IsNullOrEmpty(arg)) return false;
            try {
                // Strict decoding throws on invalid UTF-8, and that exception is an
                // ArgumentException, caught below.
                var strict = new UTF8Encoding(false, /* throwOnInvalid */ true);
                var json = strict.GetString(Convert.FromBase64String(arg));
                // Anything other than a JSON object, such as an array or a bare string, fails the
                // cast and returns false.
                var dict = new JavaScriptSerializer().DeserializeObject(json) as IDictionary<string, object>;
                if (dict == null) return false;

                object raw;
                string token = dict.TryGetValue("token", out raw) ? raw as string : null;
                // Shape only.
                if (!IsToken(token)) return false;

                info = new ResumeInfo {
                    Token = token,
                    TechName = GetString(dict, "name"),
                    TechOrg = GetString(dict, "org"),
                };
                return true;
            } catch (FormatException) {
                return false;
            } catch (ArgumentException) {
                return false;
            } catch (InvalidOperationException) {
                return false;
            }
        }

        private static string GetString(IDictionary<string, object> d, string key) {
            object raw;
            // Missing keys and non-string values, such as numbers, both come back as an empty
            // string.
            return d.TryGetValue(key, out raw) && raw is string ? (string)raw : "";
        }

        // 32 lowercase hex, not "any non-empty string".
        private static bool IsToken(string s) {
            if (s == null || s.Length != 32) return false;
            foreach (char c in s) {
                // Uppercase hex digits are rejected.
                bool hex = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f');
                if (!hex) return false;
            }
            return true;
        }
    }
}
