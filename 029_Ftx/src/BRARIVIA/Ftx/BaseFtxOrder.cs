/*
 * Holds one order as read from JSON. Newtonsoft.Json maps each of the seven keys named in the
 * JsonProperty attributes onto a private backing field through a plain get/set property. No
 * property checks or converts its value, so whatever the deserializer produces is stored
 * unchanged, for example null strings or a default DateTime when a key is absent.
 */
using Newtonsoft.Json;
using System;

namespace BRARIVIA.Ftx {
  public class BaseFtxOrder {
    private DateTime createdAt;
    private long id;
    private string market;
    private string type;
    private string side;
    private Decimal size;
    private string status;

    [JsonProperty("createdAt")]
    public DateTime CreatedAt {
      get {
        return this.createdAt;
      }
      set {
        this.createdAt = value;
      }
    }

    [JsonProperty("id")]
    public long Id {
      get {
        return this.id;
      }
      set {
        this.id = value;
      }
    }

    [JsonProperty("market")]
    public string Market {
      get {
        return this.market;
      }
      set {
        this.market = value;
      }
    }

    [JsonProperty("type")]
    public string Type {
      get {
        return this.type;
      }
      set {
        this.type = value;
      }
    }

    [JsonProperty("side")]
    public string Side {
      get {
        return this.side;
      }
      set {
        this.side = value;
      }
    }

    [JsonProperty("size")]
    public Decimal Size {
      get {
        return this.size;
      }
      set {
        this.size = value;
      }
    }

    [JsonProperty("status")]
    public string Status {
      get {
        return this.status;
      }
      set {
        this.status = value;
      }
    }
  }
}
