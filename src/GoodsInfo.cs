/// <summary>
/// A flat record for one goods entry in which every value, including the numeric-looking ones, is
/// kept as a string, so code that uses it must parse and format the numbers itself.
/// </summary>
public class GoodsInfo
{
    public string good_name;
    public string goods_id;
    public string num;
    public string px;
    public string py;
    public string pz;
    public string rx;
    public string ry;
    public string rz;
    public string sx;
    public string sy;
    public string sz;
    public string url;
    public string Layer;
    public string currentFace;
    public string widths;
    public string heights;
    public string lengths;
    public string qiangID;
    public string type;
    public string floorTexIndex;
    public string floorTexTiledType;
}
