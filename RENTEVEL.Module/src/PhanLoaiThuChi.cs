namespace DNQUtilities
{
    /// <summary>
    /// Kind of a journal entry: income or expense.
    /// </summary>
    public enum PhanLoaiThuChi
    {
        Thu,
        Chi
    }
}
