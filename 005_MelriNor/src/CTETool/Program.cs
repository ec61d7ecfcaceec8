/*
 * Fills a text template from an XML definition: Main loads the first path through Document, passes
 * the first //cte node and the text of the second file to ParseValTemplate, and writes the result
 * to standard output; fewer than two arguments print usage and return 1.
 */
using System;
using System.Text.RegularExpressions;
using MelriNor.Xml;

namespace CTETool {
    class Program {
        /// <summary>
        /// CTETool &lt;cte definition file&gt; &lt;template file&gt;: prints the filled template.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: CTETool <cte definition> <template>");
                return 1;
            }
            Document doc = new Document();
            doc.Load(args[0]);
            Console.Write(ParseValTemplate(doc.SelectSingleNode("//cte"), System.IO.File.ReadAllText(args[1])));
            return 0;
        }

        public static string ParseValTemplate(Node cte, string template)
        {
            template = template.Replace("#module#",cte.GetText("security/@module", ""));
            template = template.Replace("#item#", cte.GetText("security/@item", ""));
            // The pattern takes one optional digit, so with name Order the text
            // TemplateEntity2List becomes OrderList.
            template = Regex.Replace(template, @"TemplateEntity\d?", cte.GetAttribute("name"));
            template = template.Replace("#tablename#", cte.GetText("@tablename", cte.GetText("@name")));
            if (cte.GetAttributeBool("usecache"))
            {
                template = template.Replace("/*usecache*/", "this.UseCache = true;");
            }
            else
            {
                template = template.Replace("/*usecache*/", "");
            }

            return template;
        }
    }
}
