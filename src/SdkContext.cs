/*
 * Holds the per-client request identity (distro, unique id, locale, game version, game language
 * and bearer token) and mirrors it into an HttpClient's default headers. PrepareHttpClient writes
 * every value once and remembers the client. After that, the Locale, DistroId, GameLang and Token
 * setters update the matching header; before it, they only store the value.
 */
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;

namespace BraroNia.Services.Core
{
    public class SdkContext
    {
        HttpClient HttpClient { get; set; }
        public string _distroId { get; set; }
        private string _gameLang { get; set; }
        string _token { get; set; }
        public string Locale
        {
            get => _locale;
            set
            {
                _locale = value;
                // Removing before adding keeps a single x-locale value, because adding to
                // DefaultRequestHeaders appends rather than replaces.
                HttpClient?.DefaultRequestHeaders.Remove("x-locale");
                HttpClient?.DefaultRequestHeaders.Add("x-locale", _locale);
            }
        }

        public string DistroId
        {
            get => _distroId;
            set
            {
                _distroId = value;
                HttpClient?.DefaultRequestHeaders.Remove("x-distro-id");
                HttpClient?.DefaultRequestHeaders.Add("x-distro-id", _distroId.ToString());
            }
        }

        public string UniqueId { get; set; }
        public string GameVersion { get; set; }

        public string Token
        {
            get => _token;
            set
            {
                _token = value;
                if (HttpClient is not null)
                {
                    // Assigning Authorization replaces it outright. A null or empty token clears
                    // the header instead of sending an empty bearer value.
                    HttpClient.DefaultRequestHeaders.Authorization =
                        string.IsNullOrEmpty(Token) ? null : new AuthenticationHeaderValue("Bearer", Token);
                }
            }
        }

        string _locale { get; set; }

        public string GameLang
        {
            get => _gameLang;
            set
            {
                _gameLang = value;
                HttpClient?.DefaultRequestHeaders.Remove("x-game-lang");
                HttpClient?.DefaultRequestHeaders.Add("x-game-lang", _gameLang.ToString());
            }
        }

        public static SdkContext From(string distroId, string gameLang, string version)
        {
            // These values are set in the initializer before any client is attached, so the
            // DistroId setter here only stores the value. The locale is the current UI culture
            // name in lowercase, so en-US becomes en-us. The token starts unset.
            return new SdkContext
            {
                _gameLang = gameLang,
                _locale = CultureInfo.CurrentUICulture.ToString().ToLower(),
                DistroId = distroId,
                UniqueId = NativeAdapter.GetUniqueId(),
                GameVersion = version,
            };
        }

        public HttpClient PrepareHttpClient(HttpClient httpClient)
        {
            // These Adds do not remove existing values, so preparing a client that already carries
            // these headers gives them a second value. The last client prepared is the one that
            // later setters update.
            httpClient.DefaultRequestHeaders.Add("x-distro-id", DistroId);
            httpClient.DefaultRequestHeaders.Add("x-unique-id", UniqueId);
            httpClient.DefaultRequestHeaders.Add("x-locale", Locale);
            httpClient.DefaultRequestHeaders.Add("x-game-version", GameVersion);
            httpClient.DefaultRequestHeaders.Add("x-game-lang", GameLang.ToString());
            httpClient.DefaultRequestHeaders.Authorization =
                string.IsNullOrEmpty(Token) ? null : new AuthenticationHeaderValue("Bearer", Token);
            HttpClient = httpClient;
            return httpClient;
        }
    }
}
