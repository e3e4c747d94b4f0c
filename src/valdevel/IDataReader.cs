namespace SelveZa.valdevel
{
    /// <summary>
    /// Row source that ObjectManager fills objects from (DataTableRead).
    /// </summary>
    public interface IDataReader
    {
        /// <summary>
        /// Moves to the next row; false when there is none.
        /// </summary>
        bool Read();

        /// <summary>
        /// The current row's value for a member, already converted to the member's type.
        /// </summary>
        object getValue(YMemberMapping meb);

        /// <summary>
        /// Called once after filling, with the object or the list that was filled.
        /// </summary>
        void End(object mobj);
    }
}
