namespace script.common
{
    /// <summary>
    /// One row of a goods, brand or plan list as the shop server sends it; every field is kept as
    /// the text the server gave.
    /// </summary>
    public class GoodsListData
    {
        public string _goodsId;
        public string _name;
        public string _goodsNo;
        public string _comments;
        public string _sale;
        public string _grade;
        public string _img;
        public string _sellPrice;
        public string _storeNums;
        public string _sellerId;
        public string _layerType;
        public string _createTime;
    }
}
