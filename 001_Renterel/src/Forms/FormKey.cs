using System;

namespace Renterel.Forms
{
	/// <summary>
	/// The screens FormManager knows. DebCredEdit and TBCriteriaEdit have no case in OpenForm: the
	/// list screens open and register those editors themselves, with the record ID as SubKey.
	/// </summary>
	public enum FormKeys
	{
		AuditExport,
		ArtikelEtiket,
		InvoerenMutaties,
		RestoreMutatie,
		Rapporten,
		TemplateHelp,
		SaldoControleAuto,
		SaldoControle,
		DBFiles,
		About,
		Debiteuren,
		RestoreDebiteur,
		Crediteuren,
		RestoreCrediteur,
		BTWGroepen,
		RestoreBTWGroep,
		Valuta,
		ValutaBeheer,
		RekeningSchema,
		RestoreRekeningkaart,
		Artikelen,
		RestoreArtikel,
		TemplateLijst,
		Factuur,
		FactuurLijst,
		Order,
		OrderLijst,
		Inkoop,
		Bon,
		BonLijst,
		BoekjaarLijst,
		Printers,
		TBImport,
		TBConfigs,
		TBCriteria,
		ShopConfig,
		ShopSync,
		DebCredEdit,
		TBCriteriaEdit
	}

	/// <summary>
	/// Key of an open screen in FormManager. Two keys are equal when Key and SubKey are equal, so a
	/// form can build a fresh key to deregister itself.
	/// </summary>
	public class FormKey
	{
		private FormKeys key;
		/// <summary>Record ID for screens opened once per record, empty otherwise.</summary>
		public string SubKey = "";

		public FormKey(FormKeys key)
		{
			this.key = key;
		}

		public FormKeys Key
		{
			get { return key; }
		}

		public override bool Equals(object obj)
		{
			FormKey fk = obj as FormKey;
			if(fk == null)
				return false;
			return fk.key == key && String.Equals(fk.SubKey ?? "", SubKey ?? "", StringComparison.Ordinal);
		}

		public override int GetHashCode()
		{
			return key.GetHashCode() ^ (SubKey ?? "").GetHashCode();
		}
	}
}
