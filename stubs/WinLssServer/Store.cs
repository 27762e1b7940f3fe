// Stand-in for the WinLSS inventory and update servers: their records (from data.json) and the counts, kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace WinLssServer
{
    /// <summary>
    /// Load reads the JSON into these types, points each stock row back at its product, and replays
    /// every device's OpenCount through SaveCounts so those devices start with an open count. Login
    /// finds the operator by key, registers or renames the device and keeps a GUID token in
    /// Sessions for Authenticate. Searches scan the stock rows of all products. SaveCounts and
    /// UpdateCounts check every line before changing anything and return the first unknown id.
    /// CloseDosage copies the counts into the rows' Quantity, and Steal hands another device's open
    /// count to the caller or merges it into the caller's.
    /// </summary>
    public class Pharmacy
    {
        public string Name { get; set; }
        public string City { get; set; }
        public string Street { get; set; }
        public string Zip { get; set; }
        public string BusinessId { get; set; }
    }

    public class Operator
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Key { get; set; }
    }

    public class CountLine
    {
        public int StockId { get; set; }
        public decimal InStock { get; set; }
    }

    public class Device
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int OperatorId { get; set; }
        public DateTime Registered { get; set; }
        public DateTime Modified { get; set; }

        /// <summary>
        /// An open count the device already has when the server starts.
        /// </summary>
        public List<CountLine> OpenCount { get; set; }
    }

    public class StockRow
    {
        public int StockId { get; set; }
        public int StockNo { get; set; }
        public string Lot { get; set; }
        public DateTime? Expiration { get; set; }
        public decimal Quantity { get; set; }

        [JsonIgnore]
        public Product Product { get; set; }
    }

    public class Product
    {
        public int CardId { get; set; }
        public string Type { get; set; }
        public string Code { get; set; }
        public string Rzl { get; set; }
        public string Name { get; set; }
        public string Supplement { get; set; }
        public decimal PurchasePrice { get; set; }
        public decimal SalePrice { get; set; }
        public int InVat { get; set; }
        public int OutVat { get; set; }
        public string Producer { get; set; }
        public string Location { get; set; }
        public List<string> Gtins { get; set; } = new List<string>();
        public List<StockRow> Stock { get; set; } = new List<StockRow>();
    }

    public class UpdatePackage
    {
        public string App { get; set; }
        public string Version { get; set; }
        public string File { get; set; }
        public string Content { get; set; }
    }

    public class DosageItem
    {
        public string Id { get; set; }
        public StockRow Row { get; set; }
        public decimal InStock { get; set; }
    }

    /// <summary>
    /// A count ("dosage") of one device: open until Closed is set.
    /// </summary>
    public class Dosage
    {
        public string Id { get; set; }
        public string DeviceId { get; set; }
        public DateTime Created { get; set; }
        public DateTime? Closed { get; set; }
        public List<DosageItem> Items { get; } = new List<DosageItem>();
    }

    public class Session
    {
        public string Token { get; set; }
        public string DeviceId { get; set; }
        public int OperatorId { get; set; }
    }

    /// <summary>
    /// Callers lock the store while they use it; the web handlers do.
    /// </summary>
    public class Store
    {
        public static readonly JsonSerializerOptions DataOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
        };

        private int _lastDosageId;
        private int _lastDosageItemId;

        public string ApiKey { get; set; }
        public string ServerVersion { get; set; }
        public Pharmacy Pharmacy { get; set; }
        public List<Operator> Operators { get; set; } = new List<Operator>();
        public List<Device> Devices { get; set; } = new List<Device>();
        public List<Product> Products { get; set; } = new List<Product>();
        public UpdatePackage Update { get; set; }

        [JsonIgnore]
        public List<Dosage> Dosages { get; } = new List<Dosage>();

        [JsonIgnore]
        public Dictionary<string, Session> Sessions { get; } = new Dictionary<string, Session>();

        [JsonIgnore]
        public List<string> DeviceLog { get; } = new List<string>();

        /// <summary>
        /// The newest version the update server offers; a test may change it.
        /// </summary>
        [JsonIgnore]
        public string UpdateVersion
        {
            get => Update.Version;
            set => Update.Version = value;
        }

        public static Store Load(string path)
        {
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), DataOptions);
            foreach (var product in store.Products)
            {
                foreach (var row in product.Stock)
                {
                    row.Product = product;
                }
            }
            foreach (var device in store.Devices.Where(d => d.OpenCount != null && d.OpenCount.Count > 0))
            {
                store.SaveCounts(device.Id, device.OpenCount);
            }
            return store;
        }

        public IEnumerable<StockRow> Rows => Products.SelectMany(p => p.Stock);

        public StockRow FindStock(int stockId) => Rows.FirstOrDefault(r => r.StockId == stockId);

        public Device FindDevice(string id) => Devices.FirstOrDefault(d => d.Id == id);

        public Operator FindOperator(int id) => Operators.FirstOrDefault(o => o.Id == id);

        public Session Authenticate(string token)
        {
            if (string.IsNullOrEmpty(token) || !Sessions.TryGetValue(token, out var session))
            {
                return null;
            }
            return session;
        }

        /// <summary>
        /// Logs an operator in by the key from their QR code. A device id that is null or unknown
        /// registers a new device; a known one takes the new name and operator.
        /// </summary>
        public Session Login(string key, string deviceId, string deviceName)
        {
            var op = Operators.FirstOrDefault(o => o.Key == key);
            if (op == null)
            {
                return null;
            }

            var now = DateTime.Now;
            var device = deviceId == null ? null : FindDevice(deviceId);
            if (device == null)
            {
                int number = Devices.Count + 1;
                while (FindDevice($"DEV-{number:0000}") != null)
                {
                    number++;
                }
                device = new Device { Id = $"DEV-{number:0000}", Registered = now };
                Devices.Add(device);
            }
            device.Name = string.IsNullOrEmpty(deviceName) ? device.Name ?? device.Id : deviceName;
            device.OperatorId = op.Id;
            device.Modified = now;

            var session = new Session { Token = Guid.NewGuid().ToString("N"), DeviceId = device.Id, OperatorId = op.Id };
            Sessions[session.Token] = session;
            return session;
        }

        public static string Fold(string text)
        {
            var builder = new StringBuilder();
            foreach (char c in (text ?? "").Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    builder.Append(c);
                }
            }
            return builder.ToString().Normalize(NormalizationForm.FormC).ToLowerInvariant();
        }

        /// <summary>
        /// Stock rows whose product name starts with the text (without case and diacritics) or
        /// whose product code is the text.
        /// </summary>
        public List<StockRow> SearchProducts(string text, bool inStockOnly)
        {
            string folded = Fold(text);
            return Rows
                .Where(r => Fold(r.Product.Name).StartsWith(folded, StringComparison.Ordinal)
                    || string.Equals(r.Product.Code, text, StringComparison.OrdinalIgnoreCase))
                .Where(r => !inStockOnly || r.Quantity > 0)
                .OrderBy(r => r.Product.Name, StringComparer.CurrentCulture)
                .ThenBy(r => r.StockNo)
                .ThenBy(r => r.Expiration)
                .ToList();
        }

        /// <summary>
        /// GTINs compare without leading zeros, so the 14-digit form and the 13-digit EAN match.
        /// </summary>
        public List<StockRow> FindByGtin(string gtin)
        {
            string wanted = (gtin ?? "").TrimStart('0');
            return Rows
                .Where(r => wanted != "" && r.Product.Gtins.Any(g => g.TrimStart('0') == wanted))
                .OrderBy(r => r.StockNo)
                .ThenBy(r => r.Expiration)
                .ToList();
        }

        /// <summary>
        /// Expiry is the DataMatrix's YYMMDD; day 00 stands for any day of that month.
        /// </summary>
        public List<StockRow> FindByGtin(string gtin, string lot, string expiry)
        {
            return FindByGtin(gtin)
                .Where(r => string.Equals(r.Lot ?? "", lot ?? "", StringComparison.OrdinalIgnoreCase))
                .Where(r => ExpiryMatches(r.Expiration, expiry))
                .ToList();
        }

        private static bool ExpiryMatches(DateTime? expiration, string yymmdd)
        {
            if (string.IsNullOrEmpty(yymmdd))
            {
                return expiration == null;
            }
            if (expiration == null || yymmdd.Length != 6)
            {
                return false;
            }
            string own = expiration.Value.ToString("yyMMdd", CultureInfo.InvariantCulture);
            return own == yymmdd || (yymmdd.EndsWith("00") && own.Substring(0, 4) == yymmdd.Substring(0, 4));
        }

        public decimal CardTotal(Product product) => product.Stock.Sum(r => r.Quantity);

        public Dosage OpenDosage(string deviceId) => Dosages.FirstOrDefault(d => d.DeviceId == deviceId && d.Closed == null);

        /// <summary>
        /// Sets the counted quantity of each stock row in the device's open count, opening one
        /// when none is open. Returns the first unknown stock id, or null when all were saved.
        /// </summary>
        public int? SaveCounts(string deviceId, IEnumerable<CountLine> lines)
        {
            var rows = new List<(StockRow Row, decimal InStock)>();
            foreach (var line in lines)
            {
                var row = FindStock(line.StockId);
                if (row == null)
                {
                    return line.StockId;
                }
                rows.Add((row, line.InStock));
            }

            var dosage = OpenDosage(deviceId);
            if (dosage == null)
            {
                dosage = new Dosage { Id = (++_lastDosageId).ToString(CultureInfo.InvariantCulture), DeviceId = deviceId, Created = DateTime.Now };
                Dosages.Add(dosage);
            }
            foreach (var (row, inStock) in rows)
            {
                var item = dosage.Items.FirstOrDefault(i => i.Row == row);
                if (item == null)
                {
                    item = new DosageItem { Id = (++_lastDosageItemId).ToString(CultureInfo.InvariantCulture), Row = row };
                    dosage.Items.Add(item);
                }
                item.InStock = inStock;
            }
            return null;
        }

        /// <summary>
        /// Sets counts by dosage item id in the device's open count. Returns the first id not in
        /// it, or null when all were set.
        /// </summary>
        public string UpdateCounts(string deviceId, IEnumerable<(string ItemId, decimal InStock)> lines)
        {
            var dosage = OpenDosage(deviceId);
            var items = new List<(DosageItem Item, decimal InStock)>();
            foreach (var (itemId, inStock) in lines)
            {
                var item = dosage?.Items.FirstOrDefault(i => i.Id == itemId);
                if (item == null)
                {
                    return itemId ?? "";
                }
                items.Add((item, inStock));
            }
            foreach (var (item, inStock) in items)
            {
                item.InStock = inStock;
            }
            return null;
        }

        /// <summary>
        /// Closes the device's open count: each counted row's stock becomes its count.
        /// </summary>
        public Dosage CloseDosage(string deviceId)
        {
            var dosage = OpenDosage(deviceId);
            if (dosage == null)
            {
                return null;
            }
            foreach (var item in dosage.Items)
            {
                item.Row.Quantity = item.InStock;
            }
            dosage.Closed = DateTime.Now;
            return dosage;
        }

        /// <summary>
        /// Moves another device's open count to the caller; rows the caller has counted too take
        /// the other device's count.
        /// </summary>
        public bool Steal(string callerDeviceId, string fromDeviceId)
        {
            var from = callerDeviceId == fromDeviceId ? null : OpenDosage(fromDeviceId);
            if (from == null)
            {
                return false;
            }
            var own = OpenDosage(callerDeviceId);
            if (own == null)
            {
                from.DeviceId = callerDeviceId;
                return true;
            }
            foreach (var item in from.Items)
            {
                var existing = own.Items.FirstOrDefault(i => i.Row == item.Row);
                if (existing == null)
                {
                    own.Items.Add(item);
                }
                else
                {
                    existing.InStock = item.InStock;
                }
            }
            Dosages.Remove(from);
            return true;
        }

        public byte[] UpdateBytes => Encoding.UTF8.GetBytes(Update.Content ?? "");

        public string UpdateHash => Convert.ToHexString(SHA256.HashData(UpdateBytes)).ToLowerInvariant();
    }
}
