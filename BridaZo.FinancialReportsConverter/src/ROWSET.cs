/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public partial class ROWSET
{
    
    private ROWSETROW rOWField;
    
    /// <remarks/>
    public ROWSETROW ROW
    {
        get
        {
            return this.rOWField;
        }
        set
        {
            this.rOWField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public partial class ROWSETROW
{
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("INN", typeof(string))]
    [System.Xml.Serialization.XmlElementAttribute("OGRN", typeof(string))]
    [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
    public string[] Items { get; set; }

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public ItemsChoiceType[] ItemsElementName { get; set; }

    /// <remarks/>
    public int PERIOD_YEAR { get; set; }

    /// <remarks/>
    public int PERIOD_QUARTER { get; set; }

    /// <remarks/>
    public int MONEY_UNIT { get; set; }

    /// <remarks/>
    public string CURRENCY { get; set; }

    /// <remarks/>
    public string CASH_EQUIVALENTS { get; set; }

    /// <remarks/>
    public string SHORT_TERM_INVESTMENTS { get; set; }

    /// <remarks/>
    public string INVENTORIES { get; set; }

    /// <remarks/>
    public string RECEIVABLES { get; set; }

    /// <remarks/>
    public string OTHER_CURRENT_ASSETS { get; set; }

    /// <remarks/>
    public string TOTAL_CURRENT_ASSETS { get; set; }

    /// <remarks/>
    public string PROP_PLANT_EQUIP { get; set; }

    /// <remarks/>
    public string OTHER_NON_CURRENT_ASSETS { get; set; }

    /// <remarks/>
    public string OTHER_ASSETS { get; set; }

    /// <remarks/>
    public string LIABILITIES { get; set; }

    /// <remarks/>
    public string SHORT_TERM_LOANS { get; set; }

    /// <remarks/>
    public string OTHER_CURRENT_LIABILITIES { get; set; }

    /// <remarks/>
    public string TOTAL_CURRENT_LIABILITIES { get; set; }

    /// <remarks/>
    public string LONG_TERM_LOANS { get; set; }

    /// <remarks/>
    public string OTHER_NON_CURRENT_LIABILITIES { get; set; }

    /// <remarks/>
    public string TOTAL_LIABILITIES { get; set; }

    /// <remarks/>
    public string TOTAL_SHARE_CAPITAL { get; set; }

    /// <remarks/>
    public string TOTAL_LIABILITIES_AND_EQUITY { get; set; }

    /// <remarks/>
    public string SHARE_MINORITY_SHAREHOLDERS { get; set; }

    /// <remarks/>
    public string REVENUE { get; set; }

    /// <remarks/>
    public string EBIT { get; set; }

    /// <remarks/>
    public string NET_INCOME { get; set; }

    /// <remarks/>
    public string NET_INCOME_SHAREHOLDERS { get; set; }

    /// <remarks/>
    public string AMORTIZATION { get; set; }

    /// <remarks/>
    public string INTEREST_EXPENSE { get; set; }

    /// <remarks/>
    public string INCOME_TAX_EXPENSE { get; set; }

    /// <remarks/>
    public string EXCHANGE_DIFFERENCES { get; set; }

    /// <remarks/>
    public string SHARE_MINORITY_SHAREHOLDERS_2 { get; set; }

    /// <remarks/>
    public string DIVIDENDS { get; set; }

    /// <remarks/>
    public string AVG_ISSUE_VOLUME { get; set; }

    /// <remarks/>
    public string EARN_PER_SHARE_RUB { get; set; }

    /// <remarks/>
    public string CASH_OPERATING_ACTIVITIES { get; set; }

    /// <remarks/>
    public string CASH_INVESTING_ACTIVITIES { get; set; }

    /// <remarks/>
    public string CASH_FINANCIAL_ACTIVITIES { get; set; }

    /// <remarks/>
    public string CASH_INCREASE { get; set; }

    /// <remarks/>
    public string CASH_BEGIN_PERIOD { get; set; }

    /// <remarks/>
    public string CASH_END_PERIOD { get; set; }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1590.0")]
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
public enum ItemsChoiceType
{
    
    /// <remarks/>
    INN,
    
    /// <remarks/>
    OGRN,
}
