using CommonTypes;
using CommonTypes.Entities;
using MelriNor.Data;

namespace Renterel.Forms.Management.Templates
{
    /// <summary>
    /// The template dialog for e-mail templates: those of subtype TemplateType, or all e-mail
    /// templates when none has that subtype.
    /// </summary>
    public class dlgEmailTemplate : dlgPrintTemplate
    {
        public dlgEmailTemplate()
        {
            TitleText = "Kies een e-mail template";
        }

        protected override TemplateCollection LoadTemplates()
        {
            TemplateCollection templates = App.Current.Administratie.Templates.GetTemplates(TemplateType.Email, new StringCollection(), TemplateType);
            if (templates.Count == 0)
                templates = App.Current.Administratie.Templates.GetTemplates(TemplateType.Email, new StringCollection());
            return templates;
        }
    }
}
