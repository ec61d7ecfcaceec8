/*
 * Holds a transaction outcome as a tree, where each node has an Id, row count, time,
 * ValidationResult and child results. Success is computed when read and is false if any descendant
 * failed. SetState totals the children's counts and times into the parent and gathers their
 * validation results. Ids collects identifiers from the whole tree.
 */
using CommonTypes.Validation;
using MelriNor.Data;
using System;
using System.Collections.Generic;

namespace CommonTypes.Data
{
  [Serializable]
  public class TransactionResult
  {
    public int Id;
    public int RowsAffected;
    public TimeSpan TimeTaken;
    public ValidationResult ValidationResult;
    public List<TransactionResult> Children = new List<TransactionResult>();

    protected bool _success = true;
    /// <summary>
    /// A failed child overrides this node's own flag, so setting Success to true never makes a node
    /// with a failed child report success.
    /// </summary>
    public bool Success
    {
      get
      {
        foreach (TransactionResult tr in Children)
        {
          if (!tr.Success)
            return false;
        }
        return _success;
      }
      set { _success = value; }
    }

    public TransactionResult(bool success, int id, int rowsAffected, TimeSpan timeTaken)
    {
      Success = success;
      Id = id;
      RowsAffected = rowsAffected;
      TimeTaken = timeTaken;
      // Only this constructor creates a ValidationResult. The others leave it null unless one is
      // passed in.
      ValidationResult = new ValidationResult(ValidationResultType.Undefined,"","");
    }

    public TransactionResult()
    {
      TimeTaken = new TimeSpan(0);
    }

    public TransactionResult(bool success)
    {
      TimeTaken = new TimeSpan(0);
      Success = success;
    }

    public TransactionResult(bool success, ValidationResult vr)
    {
        TimeTaken = new TimeSpan(0);
        Success = success;
        ValidationResult = vr;
    }

    /// <summary>
    /// Rebuilds RowsAffected and TimeTaken as the sums over the children, recursing into each child
    /// first; a result without children keeps its own.
    /// </summary>
    public void SetState()
    {
      if (Children.Count == 0)
        return;
      // The node's own values are discarded: children with 3 and 5 rows and 1 s and 2 s give 8
      // rows and 3 s.
      RowsAffected = 0;
      TimeTaken = new TimeSpan(0);
      foreach (TransactionResult tr in Children)
      {
        tr.SetState();
        RowsAffected += tr.RowsAffected;
        TimeTaken = TimeTaken.Add(tr.TimeTaken);
        // A successful child sets only this node's own flag, as described for the getter.
        if (tr.Success)
          Success = true;

        if (ValidationResult == null)
          ValidationResult = new ValidationResult();

        // Each call adds to ValidationResult.Children without clearing it first.
        if (tr.ValidationResult != null)
          ValidationResult.Children.Add(tr.ValidationResult);

        ValidationResult.SetState();
      }
    }

    public IntCollection Ids
    {
      get
      {
        IntCollection res = new IntCollection();
        foreach (TransactionResult tr in Children)
        {
          res.Add(tr.Ids);
        }

        // Each child's Ids are added in child order, and this node's own Id comes last.
        res.Add(Id);

        return res;
      }
    }
  }
}
