namespace AlleTia.Tasks.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            public const int AlleTiaToolbar = 0x7f030000;
            public const int Tabs = 0x7f030001;
        }
    }
}
