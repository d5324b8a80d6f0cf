namespace App
{
	/// <summary>
	/// What saving an entry did, and so what goes to its log.
	/// </summary>
	public enum SaveConnectionLogResult
	{
		/// <summary>Nothing is logged.</summary>
		None,

		/// <summary>The entry was saved after being opened.</summary>
		Saved,

		/// <summary>The entry was added.</summary>
		Added,

		/// <summary>The entry was updated.</summary>
		Updated,

		/// <summary>The host of the entry was updated.</summary>
		UpdatedHost,

		/// <summary>The entry may conflict with a change made elsewhere.</summary>
		PossibleConflict,

		/// <summary>The entry was duplicated.</summary>
		Duplicated,

		/// <summary>The entry was duplicated and a conflict was resolved in the data source.</summary>
		DuplicatedAndPossibleConflictResolvedInDatasource
	}
}
