// Stand-in for the partners' service client (erpLinkerApiConn): a product from a partner's catalogue.
namespace erpLinkerApiConn.Entities
{
    public class Product
    {
        /// <summary>
        /// 1 goods, 2 service, 4 packaging, 8 additional cost.
        /// </summary>
        public int Type { get; set; }
        public string Reference { get; set; }
        public string SupplierReference { get; set; }
        public string ManufacturerReference { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DescriptionHtml { get; set; }
        public string Comments { get; set; }
        public string GroupName { get; set; }
        public string Supplier { get; set; }
        public string Manufacturer { get; set; }
        public string Www { get; set; }
        public string LinkedProduct { get; set; }

        public string EAN { get; set; }
        public string PLU { get; set; }
        public string CN { get; set; }
        public string GTU { get; set; }
        public string PKWiU { get; set; }
        public string SWW { get; set; }
        public string IntrastatCountryCode { get; set; }

        public decimal PriceBuy { get; set; }
        public decimal PriceSell { get; set; }
        public decimal PricePartner { get; set; }
        public decimal VatRate { get; set; }
        public bool Excise { get; set; }
        public decimal ExcisePrice { get; set; }

        public decimal Stock { get; set; }
        public decimal StockMin { get; set; }

        public bool ExpiryDateControl { get; set; }
        public int ExpiryDays { get; set; }

        public decimal Depth { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
        public decimal Weight { get; set; }
        public decimal Volume { get; set; }

        public string Unity { get; set; }
        public string UnityExtra1 { get; set; }
        public decimal UnityExtra1Converter { get; set; }
        public bool UnityExtra1IsComparative { get; set; }
        public string UnityExtra2 { get; set; }
        public decimal UnityExtra2Converter { get; set; }
        public bool UnityExtra2IsComparative { get; set; }
        public string UnityExtra3 { get; set; }
        public decimal UnityExtra3Converter { get; set; }
        public bool UnityExtra3IsComparative { get; set; }
        public string UnityExtra4 { get; set; }
        public decimal UnityExtra4Converter { get; set; }
        public bool UnityExtra4IsComparative { get; set; }
        public string UnityExtra5 { get; set; }
        public decimal UnityExtra5Converter { get; set; }
        public bool UnityExtra5IsComparative { get; set; }

        public string BarCode1 { get; set; }
        public string BarCode2 { get; set; }
        public string BarCode3 { get; set; }
        public string BarCode4 { get; set; }
        public string BarCode5 { get; set; }
        public string BarCode6 { get; set; }
        public string BarCode7 { get; set; }
        public string BarCode8 { get; set; }
        public string BarCode9 { get; set; }
        public string BarCode10 { get; set; }

        public string Feature1 { get; set; }
        public string Feature2 { get; set; }
        public string Feature3 { get; set; }
        public string Feature4 { get; set; }
        public string Feature5 { get; set; }
        public string Feature6 { get; set; }
        public string Feature7 { get; set; }
        public string Feature8 { get; set; }
        public string Feature9 { get; set; }
        public string Feature10 { get; set; }

        public string CustomField1 { get; set; }
        public string CustomField2 { get; set; }
        public string CustomField3 { get; set; }
        public string CustomField4 { get; set; }
        public string CustomField5 { get; set; }
        public string CustomField6 { get; set; }
        public string CustomField7 { get; set; }
        public string CustomField8 { get; set; }

        /// <summary>
        /// Picture addresses (URLs).
        /// </summary>
        public string Image_Main { get; set; }
        public string Image_2 { get; set; }
        public string Image_3 { get; set; }
        public string Image_4 { get; set; }
        public string Image_5 { get; set; }
        public string Image_6 { get; set; }
        public string Image_7 { get; set; }
        public string Image_8 { get; set; }
        public string Image_9 { get; set; }
        public string Image_10 { get; set; }
    }
}
