namespace Resources
{
    // The captions of the totals under the editors' line grids (App_GlobalResources' Resource.resx in the original site).
    public static class Resource
    {
        public static string total { get { return "الإجمالي"; } }
        public static string tax { get { return "الضريبة"; } }
        public static string discount { get { return "الخصم"; } }
        public static string net { get { return "الصافي"; } }
    }
}
