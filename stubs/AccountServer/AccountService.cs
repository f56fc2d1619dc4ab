// Stand-in for the cloud account (sign-in) service that ApiService.Manager talks to, which can't be
// reached from here. A small HTTP server on 127.0.0.1 answering the routes that ApiService.ApiConstants
// builds for the app's jobs: login, token exchange, register, account load / edit / delete,
// password recovery, stats upload and the public address. Accounts live in memory; id and refresh
// tokens are signed JWTs with an expiry; errors carry the texts ApiException / SessionException decode.
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ApiService.Models;
using ApiService.Utility;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;

namespace AccountServer
{
    public sealed class AccountService : IDisposable
    {
        const string ISSUER = "AccountServer";
        const string TOKEN_USE = "token_use";
        const string USE_ID = "id";
        const string USE_REFRESH = "refresh";

        readonly HttpListener _Listener = new HttpListener();
        readonly JwtSecurityTokenHandler _Jwt = new JwtSecurityTokenHandler { MapInboundClaims = false };
        readonly SymmetricSecurityKey _Key = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));
        readonly TimeSpan _IdTokenLifetime;
        readonly TimeSpan _RefreshTokenLifetime = TimeSpan.FromDays(30);
        readonly object _Lock = new object();
        readonly Dictionary<string, ApiAccount> _Accounts = new Dictionary<string, ApiAccount>(StringComparer.OrdinalIgnoreCase);
        readonly List<(string email, ApiStatistics stats)> _Uploads = new List<(string, ApiStatistics)>();
        readonly List<string> _Recoveries = new List<string>();
        CancellationTokenSource _Stop;
        Task _Loop;

        public int Port { get; }

        /// <summary>
        /// The address to give the client as its API root (ApiConstants.API_ROOT_SETTING).
        /// </summary>
        public string Root => $"http://127.0.0.1:{Port}/";

        /// <param name="port">0 takes a free port.</param>
        /// <param name="idTokenLifetime">How long an id token is valid (one hour when not given).</param>
        public AccountService(int port = 0, TimeSpan? idTokenLifetime = null)
        {
            Port = port > 0 ? port : FreePort();
            _IdTokenLifetime = idTokenLifetime ?? TimeSpan.FromHours(1);
            _Listener.Prefixes.Add(Root);
        }

        /// <summary>
        /// The statistics uploaded so far, with the account that sent them.
        /// </summary>
        public IReadOnlyList<(string email, ApiStatistics stats)> Uploads
        {
            get { lock (_Lock) return _Uploads.ToArray(); }
        }

        /// <summary>
        /// The emails a password recovery was asked for (the real service sends them a mail).
        /// </summary>
        public IReadOnlyList<string> Recoveries
        {
            get { lock (_Lock) return _Recoveries.ToArray(); }
        }

        public void Start()
        {
            _Listener.Start();
            _Stop = new CancellationTokenSource();
            _Loop = Task.Run(() => Serve(_Stop.Token));
        }

        public void Dispose()
        {
            _Stop?.Cancel();
            if (_Listener.IsListening)
                _Listener.Stop();
            _Listener.Close();
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        async Task Serve(CancellationToken stop)
        {
            while (!stop.IsCancellationRequested)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await _Listener.GetContextAsync();
                }
                catch (Exception) when (stop.IsCancellationRequested || !_Listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        sealed class Reply
        {
            public HttpStatusCode Status = HttpStatusCode.OK;
            public string Body;
        }

        static Reply Json(object o) => new Reply { Body = JsonConvert.SerializeObject(o) };

        /// <summary>
        /// Errors as the sign-in service gives them: {"error":{"code":N,"message":"TEXT"}}.
        /// </summary>
        static Reply Error(HttpStatusCode status, string message) =>
            new Reply { Status = status, Body = JsonConvert.SerializeObject(new { error = new { code = (int)status, message } }) };

        async Task Handle(HttpListenerContext ctx)
        {
            Reply reply;
            try
            {
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    body = await reader.ReadToEndAsync();
                reply = Route(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath.Trim('/'), body, ctx.Request.Headers["Authorization"], ctx.Request.RemoteEndPoint);
            }
            catch (JsonException)
            {
                reply = Error(HttpStatusCode.BadRequest, "INVALID_JSON");
            }
            catch (Exception ex)
            {
                reply = Error(HttpStatusCode.InternalServerError, ex.Message);
            }

            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply.Body ?? "");
                ctx.Response.StatusCode = (int)reply.Status;
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                await ctx.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        Reply Route(string method, string path, string body, string authorization, IPEndPoint remote)
        {
            string v = ApiConstants.API_V2;
            string[] seg = path.Split('/');
            // Routes that carry the customer as their second segment.
            string customer = seg.Length > 1 ? seg[1] : "";

            if (method == "GET" && path == ApiConstants.API_PUBLIC_IP.Substring(ApiConstants.API_PUBLIC_IP.LastIndexOf('/') + 1))
                return Json(new ApiPublicIP { ip = remote?.Address.ToString() });

            if (method == "POST" && path == ApiConstants.API_USER_CREATE(v, customer))
                return Register(JsonConvert.DeserializeObject<ApiAccount>(body));

            if (method == "POST" && (path == ApiConstants.API_USER_LOGIN_ANA(v) || path == ApiConstants.API_USER_LOGIN_PM4(v) || path == ApiConstants.API_USER_LOGIN_THERMO(v, customer)))
                return Login(JsonConvert.DeserializeObject<ApiAccount>(body));

            if (method == "POST" && path == ApiConstants.API_USER_PWD_RECOVERY(v, customer))
                return Recover(JsonConvert.DeserializeObject<ApiAccount>(body));

            if (method == "POST" && path == ApiConstants.API_USER_EXCHANGE_TOKEN(v))
                return Exchange(JsonConvert.DeserializeObject<FireAccount>(body));

            bool load = method == "GET" && (path == ApiConstants.API_USER_LOAD_ANA(v) || path == ApiConstants.API_USER_LOAD_PM4(v) || path == ApiConstants.API_USER_LOAD_THERMO(v));
            bool edit = method == "POST" && path == ApiConstants.API_USER_EDIT(v);
            bool delete = method == "DELETE" && path == ApiConstants.API_USER_DELETE(v, customer);
            bool upload = method == "POST" && (path == ApiConstants.API_UPLOAD(ApiConstants.API_V2) || path == ApiConstants.API_UPLOAD(ApiConstants.API_V3));
            if (!(load || edit || delete || upload))
                return Error(HttpStatusCode.NotFound, "NOT_FOUND");

            // Every other route is the signed-in user's: the id token names the account.
            Reply refused = Authorize(authorization, out string email);
            if (refused != null)
                return refused;

            lock (_Lock)
            {
                if (!_Accounts.TryGetValue(email, out ApiAccount account))
                    return Error(HttpStatusCode.BadRequest, ApiConstants.EX_USER_INVALID_0);

                if (load)
                    return Json(Public(account, "OK"));

                if (edit)
                {
                    ApiAccount changes = JsonConvert.DeserializeObject<ApiAccount>(body);
                    account.name = changes.name ?? account.name;
                    account.company_name = changes.company_name;
                    account.vat = changes.vat;
                    account.phone = changes.phone;
                    account.type = changes.type;
                    account.acceptances = changes.acceptances;
                    account.ip_address = changes.ip_address ?? account.ip_address;
                    account.settings = changes.settings ?? account.settings;
                    if (!string.IsNullOrEmpty(changes.password))
                        account.password = changes.password;
                    return Json(Public(account, "OK"));
                }

                if (delete)
                {
                    _Accounts.Remove(email);
                    return Json(new ApiAccount { email = email, result = "OK" });
                }

                ApiStatistics stats = JsonConvert.DeserializeObject<ApiStatistics>(body);
                if (string.IsNullOrEmpty(stats?.raw))
                    return Json(new ApiStatistics { result = "ERR" });
                _Uploads.Add((email, stats));
                return Json(new ApiStatistics { result = "OK", gmacv3 = stats.gmacv3 });
            }
        }

        Reply Register(ApiAccount req)
        {
            if (string.IsNullOrWhiteSpace(req?.email) || !System.Text.RegularExpressions.Regex.IsMatch(req.email, ApiConstants.REGEX_PATTERN_EMAIL))
                return Error(HttpStatusCode.BadRequest, ApiConstants.EX_USER_INVALID_1);
            if (string.IsNullOrEmpty(req.password) || req.password.Length < 8)
                return Error(HttpStatusCode.BadRequest, "WEAK_PASSWORD");

            lock (_Lock)
            {
                if (_Accounts.ContainsKey(req.email))
                    return Error(HttpStatusCode.BadRequest, ApiConstants.EX_USER_EXIST_0);

                var account = new ApiAccount
                {
                    email = req.email,
                    password = req.password,
                    name = req.name,
                    type = req.type,
                    company_name = req.company_name,
                    vat = req.vat,
                    phone = req.phone,
                    acceptances = req.acceptances,
                    ip_address = req.ip_address,
                    settings = req.settings,
                    key = req.key,
                };
                _Accounts.Add(account.email, account);
                return Json(WithTokens(account));
            }
        }

        Reply Login(ApiAccount req)
        {
            lock (_Lock)
            {
                if (string.IsNullOrEmpty(req?.email) || !_Accounts.TryGetValue(req.email, out ApiAccount account))
                    return Error(HttpStatusCode.BadRequest, ApiConstants.EX_USER_INVALID_0);
                if (req.password != account.password)
                    return Error(HttpStatusCode.Unauthorized, ApiConstants.EX_USER_UNAUTHORIZED);
                return Json(WithTokens(account));
            }
        }

        Reply Recover(ApiAccount req)
        {
            lock (_Lock)
            {
                if (string.IsNullOrEmpty(req?.email) || !_Accounts.ContainsKey(req.email))
                    return Error(HttpStatusCode.BadRequest, ApiConstants.EX_FIRE_EMAIL_NOT_FOUND);
                _Recoveries.Add(req.email);
                return Json(new ApiAccount { email = req.email, result = "OK" });
            }
        }

        /// <summary>
        /// A valid refresh token of an existing account gives a new id token (a JSON string).
        /// </summary>
        Reply Exchange(FireAccount req)
        {
            if (!Validate(req?.refreshToken, USE_REFRESH, out string email, out bool expired))
                return Error(HttpStatusCode.BadRequest, expired ? ApiConstants.EX_FIRE_TOKEN_EXPIRED : "INVALID_REFRESH_TOKEN");

            lock (_Lock)
            {
                if (!_Accounts.ContainsKey(email))
                    return Error(HttpStatusCode.BadRequest, ApiConstants.EX_USER_INVALID_0);
            }
            return Json(Token(email, USE_ID, _IdTokenLifetime));
        }

        Reply Authorize(string authorization, out string email)
        {
            email = null;
            const string BEARER = "Bearer ";
            string token = authorization != null && authorization.StartsWith(BEARER) ? authorization.Substring(BEARER.Length) : null;
            if (Validate(token, USE_ID, out email, out bool expired))
                return null;
            return Error(HttpStatusCode.BadRequest, expired ? ApiConstants.EX_FIRE_TOKEN_EXPIRED : ApiConstants.EX_FIRE_INVALID_ID_TOKEN);
        }

        bool Validate(string token, string use, out string email, out bool expired)
        {
            email = null;
            expired = false;
            if (string.IsNullOrEmpty(token))
                return false;

            var p = new TokenValidationParameters
            {
                ValidIssuer = ISSUER,
                ValidateAudience = false,
                IssuerSigningKey = _Key,
                ClockSkew = TimeSpan.Zero,
            };
            try
            {
                ClaimsPrincipal principal = _Jwt.ValidateToken(token, p, out _);
                if (principal.FindFirst(TOKEN_USE)?.Value != use)
                    return false;
                email = principal.FindFirst(JwtRegisteredClaimNames.Sub)?.Value;
                return !string.IsNullOrEmpty(email);
            }
            catch (SecurityTokenExpiredException)
            {
                expired = true;
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        string Token(string email, string use, TimeSpan lifetime)
        {
            DateTime now = DateTime.UtcNow;
            var claims = new ClaimsIdentity(new[]
            {
                new Claim(JwtRegisteredClaimNames.Sub, email),
                new Claim(TOKEN_USE, use),
                new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString("N")),
            });
            return _Jwt.CreateEncodedJwt(ISSUER, null, claims, now, now + lifetime, now, new SigningCredentials(_Key, SecurityAlgorithms.HmacSha256));
        }

        ApiAccount WithTokens(ApiAccount account)
        {
            ApiAccount ret = Public(account, "OK");
            ret.idToken = Token(account.email, USE_ID, _IdTokenLifetime);
            ret.refreshToken = Token(account.email, USE_REFRESH, _RefreshTokenLifetime);
            return ret;
        }

        /// <summary>
        /// The account as it is sent back: without its password.
        /// </summary>
        static ApiAccount Public(ApiAccount a, string result) => new ApiAccount
        {
            email = a.email,
            name = a.name,
            type = a.type,
            company_name = a.company_name,
            vat = a.vat,
            phone = a.phone,
            acceptances = a.acceptances,
            ip_address = a.ip_address,
            role = a.role,
            settings = a.settings,
            result = result,
        };
    }
}
