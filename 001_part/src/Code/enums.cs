namespace mohaseb
{
    // Page ids of role_privilege (the pages table): the pages hosting these controls check the same ids.
    public enum permissions { Page_Adj = 7 }
    public enum mohaseb_permissions { uc_inv_check_edit_p = 8 }
    public enum usersPermission { invoice = 8 }

    // Document kinds as bills/bills2.tr_type and Session["tr_type"] hold them: 7 the stock count (inv_list and the
    // count editor's save test for 7), 4 the stock adjustment.
    public enum tr_type { sell = 7, sell_from_sort = 7 }
    public enum tran_type { inv_adj = 4, inv_check = 7 }

    // bills.tran_status: the editors' inserts write 2.
    public enum tran_status { normal = 2 }
}
