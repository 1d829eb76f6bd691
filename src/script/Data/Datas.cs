namespace script.Data
{
    /// <summary>
    /// One third-level entry of the closet catalogue menu, with the name of the second-level entry
    /// that holds it.
    /// </summary>
    public class Datas
    {
        public string second_name;
        public string third_id;
        public string third_name;
    }
}
