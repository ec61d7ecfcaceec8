using System;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using CommonTypes.Data;

using Renterel.DataLayer.Tables;

using Action = CommonTypes.Data.Action;

namespace Renterel.BusinessLayer.RenterelObjects
{
  /// <summary>
  /// Base for RenterelInstance access (one row per running program instance). The public members
  /// check the user's right first and return a failed result when it is missing.
  /// </summary>
  public abstract class RenterelInstanceBase : AdministratieBase
  {
    protected const string SecurityModule = "";
    protected const string SecurityItem = "";
    protected const string SecurityTable = "RenterelInstance";

    protected RenterelInstanceTable DLTable;

    public delegate void RenterelInstanceChangedHandler(Action action, RenterelInstanceCollection items);
    public event RenterelInstanceChangedHandler RenterelInstanceChanged;
    protected virtual void OnRenterelInstanceChanged(Action action, RenterelInstanceCollection items)
    {
      if (RenterelInstanceChanged != null)
        RenterelInstanceChanged(action, items);
    }

    /// <summary>
    /// A Reload action with an empty collection tells listeners to refresh everything.
    /// </summary>
    public void Reload()
    {
      OnRenterelInstanceChanged(Action.Reload, new RenterelInstanceCollection());
    }

    internal RenterelInstanceBase(Administratie blRoot, RenterelInstanceTable dlTable) : base(blRoot)
    {
      DLTable = dlTable;
    }

    public abstract bool IsDuplicate(CommonTypes.Entities.RenterelInstance item);

    internal virtual RenterelInstanceCollection _Select(Query q)
    {
      return DLTable.Select(q);
    }

    public TransactionResult Insert(CommonTypes.Entities.RenterelInstance item)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
        return new TransactionResult(false, 0, 0, new TimeSpan());

      TransactionResult tr = new TransactionResult();
      // A duplicate is never written and raises no change event.
      if (!IsDuplicate(item))
      {
        tr = DLTable.Insert(item, false);
        tr.Id = item.ID;
        OnRenterelInstanceChanged(Action.Insert, new RenterelInstanceCollection(item));
      }
      else
        tr.Success = false;

      tr.SetState();
      return tr;
    }

    public TransactionResult Update(CommonTypes.Entities.RenterelInstance item)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
        return new TransactionResult(false, 0, 0, new TimeSpan());

      TransactionResult tr = new TransactionResult();
      if (!IsDuplicate(item))
      {
        tr = DLTable.Update(item, false);
        tr.Id = item.ID;
        OnRenterelInstanceChanged(Action.Update, new RenterelInstanceCollection(item));
      }
      else
        tr.Success = false;

      tr.SetState();
      return tr;
    }

    public virtual void Init()
    {
    }
  }
}
