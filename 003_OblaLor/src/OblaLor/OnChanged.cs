namespace OblaLor
{
    /// <summary>
    /// The event happens when something changed on the DataSet's database as a result of an action.
    /// </summary>
    public delegate void OnChangedEvent(object sender, object FieldIndex);

    /// <summary>
    ///  The event happens when the dataset's current row is being changed (moved to another row) and the row is dirty(edited) and not saved.
    /// </summary>
    public delegate void OnRowChangingEvent(object sender, OnRowChangingEventArgs e);

    /// <summary>
    /// The event happens when a new row is requested (when a new record).
    /// </summary>
    public delegate void OnNewRowEvent(IDataRow sender);

    /// <summary>
    /// The event happens before a row will be removed.
    /// Return bCancel = true to cancel the operation.
    /// </summary>
    public delegate void OnBeforeDeleteEvent(object sender, ref bool bCancel);

    /// <summary>
    /// The event happens before a row will be inseted on the database
    /// Return bCancel = true to cancel the operation.
    /// </summary>
    public delegate void OnBeforeInsertEvent(object sender, ref bool bCancel);
}
