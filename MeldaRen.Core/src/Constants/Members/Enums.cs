namespace MeldaRen.Core.Constants.Members
{
    /// <summary>
    /// Explicit values 0 and 1.
    /// </summary>
    public enum CredentialType
    {
        Pin = 0,
        Password = 1,
        /// <summary>
        /// Site and Member name the credentials of a whole site or of members in the encryption job.
        /// </summary>
        Site = 2,
        Member = 3
    }

    public enum MainEmailColumn : byte
    {
        NotSet = 0,
        Home = 1,
        Work = 2
    }

    /// <summary>
    /// NotSet is 0; Home, Work and Mobile follow as 1, 2 and 3.
    /// </summary>
    public enum MainPhoneColumn : byte
    {
        NotSet = 0,
        Home,
        Work,
        Mobile
    }

    /// <summary>
    /// None is 99 and value 1 is unassigned. ReceptionMessage is 0, so it, not None, is the default
    /// value of a MessageType field.
    /// </summary>
    public enum MessageType : byte
    {
        None = 99,
        /// <summary>
        /// MESSAGE_TYPE_INFO - used to be 1 and "Information" private
        /// </summary>
        ReceptionMessage = 0,
        OfficeMessage = 2
    }

    /// <summary>
    /// Implicit byte values: PIN 0, Password 1, SecurePassword 2.
    /// </summary>
    public enum ValidationType : byte
    {
        PIN = 0,

        Password,

        SecurePassword
    }

    public enum PrimaryEmail : byte
    {
        None = 0,

        Home,

        Work
    }

    /// <summary>
    /// Home is 0, so a PrimaryAddress field that is never set reads as Home.
    /// </summary>
    public enum PrimaryAddress : byte
    {
        Home,   // no longer 1 !
        Work
    }

    /// <summary>
    /// Values start at 1, so a zero default matches no member.
    /// </summary>
    public enum ValidationMode : byte
    {
        Reset = 1,
        New = 2,
        Upgrade = 3
    }

    /// <summary>
    /// Implicit byte values from MemberID (0) to HomeEmailAddress (3). This is a separate type from
    /// Users.IdentificationType.
    /// </summary>
    public enum IdentificationType : byte
    {
        MemberID = 0,
        LoginID,
        CardID,
        HomeEmailAddress,
        /// <summary>
        /// The member id, under the name some callers use.
        /// </summary>
        IDMembers = MemberID
    }
}
