namespace PelreLia.Revit.BID.ExtentionsLC.Calculate.Heating
{
    public static class SystemConstants
    {
        /// <summary>
        /// The text parameter of an MEP space that holds the UniqueId of the room it belongs to;
        /// a room without its own temperature takes the temperature of that space.
        /// </summary>
        public const string Parameter_Name_To_Check_Relationship = "RoomUid";
    }
}
