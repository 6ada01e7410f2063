// Stand-in for the partners' service client (erpLinkerApiConn): a customer from a partner's list.
namespace erpLinkerApiConn.Entities
{
    public class Customer
    {
        public string Signature { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string TaxId { get; set; }
        public string UECountryPrefix { get; set; }
        public string REGON { get; set; }
        public string PersonFirstName { get; set; }
        public string PersonLastName { get; set; }
        public string Industry { get; set; }
        public string GroupName { get; set; }
        public string PriceListName { get; set; }
        public string DiscountName { get; set; }
        public string Currency { get; set; }
        public string Comments { get; set; }

        public string Email { get; set; }
        public string Phone { get; set; }
        public string PhoneMobile { get; set; }
        public string BankAccountNumber { get; set; }
        public string BankName { get; set; }

        public string Street { get; set; }
        public string HouseNumber { get; set; }
        public string ApartmentNumber { get; set; }
        public string PostCode { get; set; }
        public string Province { get; set; }
        public string Country { get; set; }

        public string Address_CorrespName { get; set; }
        public string Address_CorrespStreet { get; set; }
        public string Address_CorrespHouseNumber { get; set; }
        public string Address_CorrespApartmentNumber { get; set; }
        public string Address_CorrespPostCode { get; set; }
        public string Address_CorrespCity { get; set; }
        public string Address_CorrespProvince { get; set; }
        public string Address_CorrespCountry { get; set; }

        public string Address_DeliveryName { get; set; }
        public string Address_DeliveryStreet { get; set; }
        public string Address_DeliveryHouseNumber { get; set; }
        public string Address_DeliveryApartmentNumber { get; set; }
        public string Address_DeliveryPostCode { get; set; }
        public string Address_DeliveryCity { get; set; }
        public string Address_DeliveryProvince { get; set; }
        public string Address_DeliveryCountry { get; set; }

        public bool CashDefault { get; set; }
        public bool CreditCardDefault { get; set; }
        public bool LoanDefault { get; set; }
        public bool PaidByBankTransferDefault { get; set; }
        public bool TradeCredit { get; set; }
        public bool TradeCreditDefault { get; set; }
        public int TradeCreditDays { get; set; }
        public int TradeCreditMaxDocs { get; set; }
        public decimal TradeCreditMaxDocPrice { get; set; }
        public decimal TradeCreditMaxWholePrice { get; set; }
        public int TradeCreditMaxDaysLate { get; set; }

        public string TransVatSp { get; set; }
        public string TransVatSpFw { get; set; }
        public string TransVatZak { get; set; }
        public string TransVatZakFw { get; set; }

        public bool ConsentMarketing { get; set; }
        public bool ConsentEmail { get; set; }
        public bool ConsentGdpr { get; set; }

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
    }
}
