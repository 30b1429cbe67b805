// Stand-in for DevExpress WinForms (not served by any registry): see README.
namespace DevExpress.Utils { }
