// The shop server's room types for naming a room of the floor plan (data/roomtypes.json).
using System.Collections.Specialized;
using Newtonsoft.Json.Linq;

public partial class ShopServer
{
    [Action("getRoomType")]
    JObject RoomTypes(NameValueCollection query, NameValueCollection form) { return Ok(Data("roomtypes")); }
}
