/*
 * One page of products with a HasMore flag; each product is keyed by the EncryptProdID string
 * rather than an integer, and its two prices are integers.
 */
using System.Collections.Generic;

namespace TalkApp2BothNew.Models
{
    public class AppOnlyTsProdPage
    {
        public List<AppOnlyTsProd> Prods { get; set; }
        public bool HasMore { get; set; }
    }

    public class AppOnlyTsProd
    {
        public string EncryptProdID { get; set; }
        public string ProdName { get; set; }
        public int MarketPrice { get; set; }
        public int SalePrice { get; set; }
        public string ProdPic { get; set; }
    }
}
