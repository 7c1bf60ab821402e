using System;

namespace jalnenia
{
    /// <summary>
    /// A member of the agency's staff. An unhired blank (no name) stands in each staff slot of a
    /// new career.
    /// </summary>
    [Serializable]
    public class Staff
    {
        public string name = "";
        public bool isHired;
        public bool isWorking = true;
        public LocalDate hiredDate;

        public bool IsHiredAndWorking => isHired && isWorking;

        public string GetFullName()
        {
            return name;
        }
    }
}
