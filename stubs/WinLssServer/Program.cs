// Stand-in for the pharmacy's WinLSS inventory server and the app's update server: the HTTP endpoints the app calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

WinLssServer.ServerApp.Run(args);

namespace WinLssServer
{
    /// <summary>
    /// Builds the server. Run serves until stopped (the command line: --urls, optional --data FILE);
    /// Start serves on the given URL (port 0 picks a free one) and returns, for tests.
    /// </summary>
    public class ServerApp : IDisposable
    {
        public WebApplication App { get; private set; }

        /// <summary>
        /// The address the server listens on, with a trailing slash, e.g. "http://127.0.0.1:5080/":
        /// the value for WINLSS_URL and WINLSS_UPDATE_URL.
        /// </summary>
        public string Address { get; private set; }

        public Store Store { get; private set; }

        public static void Run(string[] args)
        {
            Build(args).App.Run();
        }

        public static ServerApp Start(string url, string dataFile = null)
        {
            var args = new List<string> { "--urls", url };
            if (dataFile != null)
            {
                args.Add("--data");
                args.Add(dataFile);
            }
            var server = Build(args.ToArray());
            server.App.StartAsync().GetAwaiter().GetResult();
            server.Address = server.App.Urls.First().TrimEnd('/') + "/";
            return server;
        }

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)App).Dispose();
        }

        private static ServerApp Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();
            var store = Store.Load(app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
            var server = new ServerApp { App = app, Store = store };
            server.MapInventory();
            server.MapUpdates();
            return server;
        }

        private void MapInventory()
        {
            var store = Store;

            App.MapPost("/login", async (HttpContext ctx) =>
            {
                var body = await ReadJson(ctx);
                lock (store)
                {
                    if (ctx.Request.Headers["X-API-Key"].ToString() != store.ApiKey)
                    {
                        return Unauthorized("Invalid API key");
                    }
                    if (body == null)
                    {
                        return Results.Json(new { message = "Invalid request body" }, statusCode: 400);
                    }
                    var session = store.Login(Str(body.Value, "key"), Str(body.Value, "device"), Str(body.Value, "deviceName"));
                    if (session == null)
                    {
                        return Unauthorized("Invalid login key");
                    }
                    return Results.Json(new { message = "Successful login", token = session.Token, tokenLife = "86400", device = session.DeviceId });
                }
            });

            App.MapGet("/device", (HttpContext ctx) => Authorized(ctx, session =>
            {
                var device = store.FindDevice(session.DeviceId);
                var op = store.FindOperator(device.OperatorId);
                return Results.Json(new
                {
                    deviceId = device.Id,
                    deviceName = device.Name,
                    lssOperatorId = device.OperatorId,
                    operatorName = op?.Name,
                    pharmacyName = store.Pharmacy.Name,
                    pharmacyCity = store.Pharmacy.City,
                    pharmacyStreet = store.Pharmacy.Street,
                    pharmacyZip = store.Pharmacy.Zip,
                    pharmacyBusinessId = store.Pharmacy.BusinessId,
                    registered = Iso(device.Registered),
                    modified = Iso(device.Modified),
                });
            }));

            App.MapGet("/device/other", (HttpContext ctx) => Authorized(ctx, session =>
            {
                return Results.Json(store.Devices.Where(d => d.Id != session.DeviceId).Select(d =>
                {
                    var open = store.OpenDosage(d.Id);
                    return new
                    {
                        deviceId = d.Id,
                        deviceName = d.Name,
                        lssOperatorId = d.OperatorId,
                        operatorName = store.FindOperator(d.OperatorId)?.Name,
                        isOpenDosage = open != null,
                        itemsInOpenDosage = open?.Items.Count ?? 0,
                        registered = Iso(d.Registered),
                        modified = Iso(d.Modified),
                    };
                }).ToList());
            }));

            App.MapPut("/device/steal/{deviceId}", (HttpContext ctx, string deviceId) => Authorized(ctx, session =>
            {
                if (!store.Steal(session.DeviceId, deviceId))
                {
                    return Results.Json(new { message = "No open dosage on device " + deviceId }, statusCode: 404);
                }
                return Results.Json(new { message = "Successfully changed" });
            }));

            App.MapPost("/device/log", async (HttpContext ctx) =>
            {
                var body = await ReadJson(ctx);
                return Authorized(ctx, session =>
                {
                    store.DeviceLog.Add(session.DeviceId + ": " + (body == null ? "" : Str(body.Value, "message")));
                    return Results.Json(new { message = "Successfully saved" });
                });
            });

            App.MapGet("/product/{text}", (HttpContext ctx, string text) => Authorized(ctx, session =>
                Results.Json(store.SearchProducts(Segment(text), false).Select(r => ProductRow(store, r)).ToList())));

            App.MapGet("/product/{text}/instock/{text2}", (HttpContext ctx, string text2) => Authorized(ctx, session =>
                Results.Json(store.SearchProducts(Segment(text2), true).Select(r => ProductRow(store, r)).ToList())));

            // gtin/{gtin} or gtin/{gtin}/{lot}/{expiry}; lot and expiry arrive unescaped and may be empty.
            App.MapGet("/gtin/{**rest}", (HttpContext ctx, string rest) => Authorized(ctx, session =>
            {
                var parts = (rest ?? "").Split('/');
                if (parts.Length == 2 && parts[1] == "")
                {
                    parts = new[] { parts[0] };
                }
                List<StockRow> rows;
                if (parts.Length == 1)
                {
                    rows = store.FindByGtin(Segment(parts[0]));
                }
                else if (parts.Length == 3 || (parts.Length == 4 && parts[3] == ""))
                {
                    rows = store.FindByGtin(Segment(parts[0]), Segment(parts[1]), Segment(parts[2]));
                }
                else
                {
                    return Results.Json(new { message = "Expected gtin/{gtin}/ or gtin/{gtin}/{lot}/{expiry}/" }, statusCode: 404);
                }
                return Results.Json(rows.Select(r => ProductRow(store, r)).ToList());
            }));

            App.MapPost("/dosage", async (HttpContext ctx) =>
            {
                var body = await ReadJson(ctx);
                return Authorized(ctx, session =>
                {
                    if (body == null || body.Value.ValueKind != JsonValueKind.Array)
                    {
                        return Results.Json(new { message = "Expected an array of {lssStockId, inStock}" }, statusCode: 400);
                    }
                    var lines = body.Value.EnumerateArray()
                        .Select(e => new CountLine { StockId = e.GetProperty("lssStockId").GetInt32(), InStock = e.GetProperty("inStock").GetDecimal() })
                        .ToList();
                    var unknown = store.SaveCounts(session.DeviceId, lines);
                    if (unknown != null)
                    {
                        return Results.Json(new { message = "Unknown lssStockId " + unknown }, statusCode: 404);
                    }
                    return Results.Json(new { message = "Successfully saved" });
                });
            });

            App.MapGet("/dosage", (HttpContext ctx) => Authorized(ctx, session =>
            {
                var dosage = store.OpenDosage(session.DeviceId);
                if (dosage == null)
                {
                    return Results.Json(new { dosageId = (string)null, items = new object[0] });
                }
                return Results.Json(new
                {
                    dosageId = dosage.Id,
                    created = Iso(dosage.Created),
                    items = dosage.Items.Select(i => DosageRow(store, i)).ToList(),
                });
            }));

            // The app sends this with WebClient, without a JSON content type: the body is read as JSON whatever it says.
            App.MapPut("/dosage", async (HttpContext ctx) =>
            {
                var body = await ReadJson(ctx);
                return Authorized(ctx, session =>
                {
                    if (body == null || body.Value.ValueKind != JsonValueKind.Object || !body.Value.TryGetProperty("items", out var items))
                    {
                        return Results.Json(new { message = "Expected {items: [{dosageItemId, inStock}]}" }, statusCode: 400);
                    }
                    var lines = items.EnumerateArray()
                        .Select(e => (Str(e, "dosageItemId"), e.GetProperty("inStock").GetDecimal()))
                        .ToList();
                    var unknown = store.UpdateCounts(session.DeviceId, lines);
                    if (unknown != null)
                    {
                        return Results.Json(new { message = "Unknown dosageItemId " + unknown }, statusCode: 404);
                    }
                    return Results.Json(new { message = "Successfully saved" });
                });
            });

            App.MapPut("/dosage/close", (HttpContext ctx) => Authorized(ctx, session =>
            {
                var dosage = store.CloseDosage(session.DeviceId);
                if (dosage == null)
                {
                    return Results.Json(new { message = "No open dosage" }, statusCode: 404);
                }
                return Results.Json(new { message = "Successfully closed", dosageId = dosage.Id, closed = Iso(dosage.Closed.Value) });
            }));

            App.MapGet("/dosage/itemscount", (HttpContext ctx) => Authorized(ctx, session =>
            {
                var dosage = store.OpenDosage(session.DeviceId);
                return Results.Json(new
                {
                    dosageId = dosage?.Id,
                    created = dosage == null ? null : Iso(dosage.Created),
                    closed = (string)null,
                    itemsCount = dosage?.Items.Count ?? 0,
                });
            }));
        }

        private void MapUpdates()
        {
            var store = Store;

            // Answers "app|newest version|file|hash"; the app reads the version at 1 and the hash at 3.
            App.MapGet("/support/getversion.php", (HttpContext ctx) =>
            {
                lock (store)
                {
                    var update = store.Update;
                    if (ctx.Request.Query["app"].ToString() != update.App)
                    {
                        return Results.Text("unknown app", statusCode: 404);
                    }
                    return Results.Text($"{update.App}|{update.Version}|{update.File}|{store.UpdateHash}", "text/plain", Encoding.UTF8);
                }
            });

            App.MapGet("/support/download.php", (HttpContext ctx) =>
            {
                lock (store)
                {
                    if (ctx.Request.Query["hash"].ToString() != store.UpdateHash || ctx.Request.Query["status"].ToString() != "get")
                    {
                        return Results.Text("no such package", statusCode: 404);
                    }
                    return Results.File(store.UpdateBytes, "application/vnd.android.package-archive", store.Update.File);
                }
            });
        }

        /// <summary>
        /// Runs the handler with the session of the X-API-Key token, under the store's lock; 401 without one.
        /// </summary>
        private IResult Authorized(HttpContext ctx, Func<Session, IResult> handler)
        {
            lock (Store)
            {
                var session = Store.Authenticate(ctx.Request.Headers["X-API-Key"].ToString());
                if (session == null)
                {
                    return Unauthorized("Invalid or missing token");
                }
                return handler(session);
            }
        }

        private IResult Unauthorized(string message)
        {
            return Results.Json(new
            {
                date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                version = Store.ServerVersion,
                error_type = "Unauthorized",
                message,
            }, statusCode: 401);
        }

        private static object ProductRow(Store store, StockRow r)
        {
            var p = r.Product;
            return new
            {
                lssCardId = p.CardId,
                lssStockId = r.StockId,
                type = p.Type,
                rzl = p.Rzl,
                code = p.Code,
                name = p.Name,
                suplement = p.Supplement,
                purchasePrice = p.PurchasePrice,
                salePrice = p.SalePrice,
                quantity = (int)Math.Round(r.Quantity),
                stockNo = r.StockNo,
                lot = r.Lot,
                expiration = r.Expiration?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                barCode = p.Gtins.FirstOrDefault(),
                producer = p.Producer,
                location = p.Location,
                inVat = p.InVat,
                outVat = p.OutVat,
                gtins = p.Gtins,
                quantityTotal = (int)Math.Round(store.CardTotal(p)),
            };
        }

        private static object DosageRow(Store store, DosageItem i)
        {
            var r = i.Row;
            var p = r.Product;
            return new
            {
                lssCardId = p.CardId,
                lssStockId = r.StockId,
                type = p.Type,
                rzl = p.Rzl,
                code = p.Code,
                name = p.Name,
                suplement = p.Supplement,
                purchasePrice = p.PurchasePrice,
                salePrice = p.SalePrice,
                quantity = r.Quantity,
                stockNo = r.StockNo,
                lot = r.Lot,
                expiration = r.Expiration == null ? null : Iso(r.Expiration.Value),
                barCode = p.Gtins.FirstOrDefault(),
                inVat = p.InVat,
                outVat = p.OutVat,
                dosageItemId = i.Id,
                inStock = i.InStock,
                producer = p.Producer,
            };
        }

        private static async Task<JsonElement?> ReadJson(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
            string text = await reader.ReadToEndAsync();
            try
            {
                return JsonDocument.Parse(text).RootElement;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string Str(JsonElement element, string name)
        {
            if (!element.TryGetProperty(name, out var value) || value.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
        }

        /// <summary>
        /// Route values come decoded except for "%2F", which the app sends for a "/" inside one segment.
        /// </summary>
        private static string Segment(string value) => (value ?? "").Replace("%2F", "/").Replace("%2f", "/");

        private static string Iso(DateTime time) => time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
    }
}
