using Newtonsoft.Json;
using System;

namespace BRARIVIA.Ftx {
  /// <summary>
  /// Base order fields as read from JSON; the JsonProperty names must match the exchange's field
  /// names.
  /// </summary>
  public class BaseFtxOrder {
    private DateTime fg;
    private long fh;
    private string fi;
    private string fj;
    private string fk;
    private Decimal fl;
    private string fm;

    /// <summary>
    /// Deserialized by Newtonsoft.Json into a DateTime.
    /// </summary>
    [JsonProperty("createdAt")]
    public DateTime CreatedAt {
      get {
        return this.fg;
      }
      set {
        this.fg = value;
      }
    }

    [JsonProperty("id")]
    public long Id {
      get {
        return this.fh;
      }
      set {
        this.fh = value;
      }
    }

    /// <summary>
    /// Market, type, side and status stay plain strings, so no enum check is applied on read.
    /// </summary>
    [JsonProperty("market")]
    public string Market {
      get {
        return this.fi;
      }
      set {
        this.fi = value;
      }
    }

    [JsonProperty("type")]
    public string Type {
      get {
        return this.fj;
      }
      set {
        this.fj = value;
      }
    }

    [JsonProperty("side")]
    public string Side {
      get {
        return this.fk;
      }
      set {
        this.fk = value;
      }
    }

    /// <summary>
    /// Decimal keeps the size exact rather than rounding through a double.
    /// </summary>
    [JsonProperty("size")]
    public Decimal Size {
      get {
        return this.fl;
      }
      set {
        this.fl = value;
      }
    }

    [JsonProperty("status")]
    public string Status {
      get {
        return this.fm;
      }
      set {
        this.fm = value;
      }
    }
  }
}
