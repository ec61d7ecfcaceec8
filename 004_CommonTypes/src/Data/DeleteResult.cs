/*
 * Carries a delete's row count together with a collection of integers to delete, with value
 * equality over both.
 */
using System;
using MelriNor.Data;

namespace CommonTypes.Data
{
	[Serializable]
	public struct DeleteResult
	{
		private int rows;
		private IntCollection itemsToDelete;

		public int Rows
		{
			get { return this.rows; }
			set { this.rows = value; }
		}
		public IntCollection ItemsToDelete
		{
			get { return this.itemsToDelete; }
		}
		public DeleteResult(int rows, IntCollection itemsToDelete)
		{
			this.rows = rows;
			this.itemsToDelete = itemsToDelete;
		}
		public DeleteResult(int rows)
		{
			this.rows = rows;
			this.itemsToDelete = new IntCollection();
		}

		/// <summary>
		/// Equal only when the row counts match and both hold the same IntCollection instance, so
		/// collections with equal contents but different instances compare unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is DeleteResult)
			{
				if (this.rows == ((DeleteResult)obj).Rows)
				{ return (object)this.itemsToDelete == (object)((DeleteResult)obj).ItemsToDelete; }
				else
				{ return false; }
			}
			else
			{ return false; }
		}
		public override int GetHashCode()
		{
			// XOR with 0 leaves the value unchanged, and equal results share one collection
			// instance, so their hashes match.
			return 0 ^ this.rows.GetHashCode() ^ this.itemsToDelete.GetHashCode();
		}
		public static bool operator ==(DeleteResult a, DeleteResult b)
		{	return a.Equals(b); }
		public static bool operator !=(DeleteResult a, DeleteResult b)
		{	return !a.Equals(b); }
	}
}
