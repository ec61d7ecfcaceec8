using System;
using System.Collections.Generic;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using CommonTypes.Interfaces;
using MelriNor.Data;
using MelriNor.Xml;
using MelriNor;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public class Saldilijst : AdministratieBase
	{
		/// <summary>
		/// De saldilijst wordt opgebouwd op basis van alle saldi voor het gebruikte boekjaar
		/// Deze lijst wordt in memory gehouden en aangepast
		/// </summary>
		protected Dictionary<int, SaldoCollection> _saldilijsten = new Dictionary<int, SaldoCollection>();

		public Saldilijst(Administratie admin) : base(admin) {}

		public void Init()
		{
			Administratie.Mutatie.MutatieChanged += Mutatie_MutatieChanged;
			Administratie.Rekeningschema.RekeningkaartChanged += Rekeningkaart_RekeningkaartChanged;
		}

		public SaldoCollection GetSaldilijst(int jaar)
		{
			// Each fiscal year is loaded once and then kept in memory, and is updated when
			// mutations change.
			if (!_saldilijsten.ContainsKey(jaar))
			{
				_saldilijsten.Add(jaar, LoadSaldilijst(jaar));
			}

			return _saldilijsten[jaar];
		}

		void Rekeningkaart_RekeningkaartChanged(CommonTypes.Data.Action action, RekeningkaartCollection items)
		{
			// Geen actie indien een rekening wordt verwijderd/aangepast/toegevoegd.
		}
		
		void Mutatie_MutatieChanged(CommonTypes.Data.Action action, MutatieCollection items)
		{
			// Alle betrokken boekjaren herladen
			IntCollection jaren = new UniqueIntCollection();
			foreach (CommonTypes.Entities.Mutatie m in items) jaren.Add(m.Boekjaar);
			foreach (int boekjaar in jaren)
			{
				// Only years already loaded are refreshed in place; other years are loaded on
				// first request.
				if (_saldilijsten.ContainsKey(boekjaar))
				{
					LoadSaldilijst(boekjaar, _saldilijsten[boekjaar]);
				}
			}
		}

		public void ClearSaldilijst(int boekjaar)
		{
			if (_saldilijsten.ContainsKey(boekjaar))
			{
				_saldilijsten.Remove(boekjaar);
			}
		}

		protected override ClauseCollection ProcessFilterValue(string name, string value,
		                                                       ClauseMatchType cmt,
		                                                       Node filterNode)
		{
			return null;
		}

		protected SaldoCollection LoadSaldilijst(int boekjaar)
		{
			var sc = new SaldoCollection();
			sc.Boekjaar = boekjaar;

			// Alle rekeningen nul invoeren zodat er altijd een volledige balans ontstaat
			foreach (CommonTypes.Entities.Rekeningkaart r in Administratie.Rekeningschema.Rekeningschema)
			{
				Saldo s = new Saldo();
				s.Rekeningkaart = r;
				s.Saldo = new Money(0.0M);
				sc.Add(s);
			}
			return LoadSaldilijst(boekjaar, sc);
		}

		public SaldoCollection LoadSaldilijst(int boekjaar, Saldo s)
		{
			return LoadSaldilijst(boekjaar, new SaldoCollection(s));
		}

		/// <summary>
		/// Lookup uses BinaryFind, so the collection must be sorted by account code.
		/// </summary>
		protected SaldoCollection LoadSaldilijst(int boekjaar, SaldoCollection sc)
		{
			// Lees alle BTW rekeningkaarten voor boekingen met BTW.
			RekeningkaartCollection rkc = Administratie.Rekeningschema.GetAllType(RekeningkaartType.BTW);

			// Alle saldo's op 0
			foreach (Saldo s3 in sc)
			{
				s3.Saldo = new Money(decimal.Zero);
			}

			// Nu saldi bij elkaar tellen
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.SelectFields.Add("rek");
			q.SelectFields.Add("tgr");
			q.SelectFields.Add("bedrag");
			q.SelectFields.Add("btw");
			foreach (CommonTypes.Entities.Mutatie m in Administratie.Mutatie._Select(q))
			{
				CommonTypes.Entities.Rekeningkaart rekH = m.Rek;
				CommonTypes.Entities.Rekeningkaart rekT = m.Tgr;

				// Debet
				Saldo sRekH = sc.BinaryFind(m.RekNr);
				if (sRekH != null)
				{
					// We halen de bedragen excl btw uit de mutaties.
					if (rekH.BTWCode != null && rekH.BTWCode.Value != 0)
					{
						sRekH.Saldo += m.Bedrag - m.Btw; // trek btw af van debet (huidige boeking)
						// zoek de bijbehorende btw rekening
						foreach (CommonTypes.Entities.Rekeningkaart rkBtw in rkc) // ophalen van alle B-Rekeningen (BTW rekening)
						{
							if (rkBtw.BTWCode != null && rkBtw.BTWCode.Value == rekH.BTWCode.Value)
							{
								Saldo sBtw = sc.BinaryFind(rkBtw.Code);
								if (sBtw != null)
								{
									sBtw.Saldo += m.Btw; // btw bedrag optellen
								}
							}
						}
					}
					else // geen btw gebruikt
					{
						sRekH.Saldo += m.Bedrag;
					}
				}

				// Credit
				Saldo sRekT = sc.BinaryFind(m.TgrNr);
				if (sRekT != null)
				{
					// We halen de bedragen excl btw uit de mutaties.
					if (rekT.BTWCode != null && rekT.BTWCode.Value != 0)
					{
						sRekT.Saldo -= m.Bedrag - m.Btw; // trek btw af van credit (huidige boeking)
						// zoek de bijbehorende btw rekening
						foreach (CommonTypes.Entities.Rekeningkaart rkow in Administratie.Rekeningschema.Rekeningschema)
							if (rkow.BTWCode != null)
								if (rkow.Type == RekeningkaartType.BTW)
									if (rkow.BTWCode.Value == rekT.BTWCode.Value)
									{
										Saldo sBtw = sc.BinaryFind(rkow.Code);
										if (sBtw != null)
										{
											sBtw.Saldo -= m.Btw; // btw bedrag aftrekken
										}
									}
					}
					else // geen btw gebruikt
					{
						sRekT.Saldo -= m.Bedrag;
					}
				}
			}
			sc.OnSaldiLijstChanged();
			return sc;
		}
	}
}
