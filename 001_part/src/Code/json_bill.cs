using System.Collections.Generic;

// A bill as the thermal-printer client reads it from thr_bills (JSON): the company header, the bill's header, its lines and totals.
public class json_bill
{
    public string bill_no, bill_date, cus_name, bill_time, bill_pro, logo, name, address, gsm, tax_no, qr, title, tr_type;
    public string amount, d_amount, tax_amount, total, remarks;
    public List<invoice_item> items = new List<invoice_item>();
}

// A bill line, for the thermal JSON and the e-invoice XML.
public class invoice_item
{
    public string pre, name, name2;
    public decimal qty, price, tax_percent, discount, tax_amount;

    public invoice_item(string pre, string name, string name2, decimal qty, decimal price, decimal tax_percent, decimal discount, decimal tax_amount)
    {
        this.pre = pre;
        this.name = name;
        this.name2 = name2;
        this.qty = qty;
        this.price = price;
        this.tax_percent = tax_percent;
        this.discount = discount;
        this.tax_amount = tax_amount;
    }
}
