using System;
using System.Text.RegularExpressions;
using MelriNor.Xml;

namespace CTETool {
    class Program {
        /// <summary>
        /// Fills the placeholders in template from the cte definition. TemplateEntity, optionally
        /// followed by a single digit (for example TemplateEntity2), becomes the entity name.
        /// </summary>
        public static string ParseValTemplate(Node cte, string template)
        {
            template = template.Replace("#module#",cte.GetText("security/@module", ""));
            template = template.Replace("#item#", cte.GetText("security/@item", ""));
            template = Regex.Replace(template, @"TemplateEntity\d?", cte.GetAttribute("name"));
            // #tablename# uses the tablename attribute and falls back to the name attribute.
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
