using System;
using System.Collections.Generic;
using System.Data;

namespace DotNet.Framework.Common.Examples {
    /// <summary>
    /// Exports an order through the report layout "order" and the template shipped beside the program,
    /// then prints the path of the report it wrote.
    /// </summary>
    public class Program {
        public static void Main(string[] args) {
            string folder = AppDomain.CurrentDomain.BaseDirectory;

            var order = new DataSet();
            DataTable head = order.Tables.Add("head");
            head.Columns.Add("Company");
            head.Columns.Add("Customer");
            head.Rows.Add(SettingHelper.GetValueBy<string>("company"), "Alfreds Futterkiste");
            DataTable lines = order.Tables.Add("lines");
            lines.Columns.Add("Product");
            lines.Columns.Add("Qty", typeof(int));
            lines.Columns.Add("Price", typeof(decimal));
            lines.Rows.Add("Chai", 10, 18m);
            lines.Rows.Add("Chang", 5, 19m);
            lines.Rows.Add("Tofu", 2, 23.25m);

            var templates = new Dictionary<string, DataConfigOfReport> {
                { folder + "template.xls", new DataConfigOfReport { FileName = "order" } }
            };
            string result = ReportHelper.ExportReport(order, "order", templates, "reports", folder);
            if(!result.StartsWith("|")) {
                Console.Error.WriteLine(result);
                Environment.Exit(1);
            }
            // The path that comes back is relative to the folder, with backslashes.
            Console.WriteLine(folder + result.Substring(2).Replace('\\', System.IO.Path.DirectorySeparatorChar));
        }
    }
}
