// Part of the plain stand-in for the host's framework (UC.Common), which is not available here.
using System.Text.RegularExpressions;
using UC.Common.Device.Features;

namespace UC.Common.Contacts
{
    public class ContactInfo
    {
        public ContactInfo(string tel, string name, string company = null)
        {
            Tel = tel;
            Name = name;
            Company = company;
        }

        public string Tel { get; }
        public string Name { get; }
        public string Company { get; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public InternalContactInfo InternalInfo { get; set; }

        public class InternalContactInfo
        {
            public string Email { get; set; }
            public string GroupId { get; set; }
        }
    }

    public class Contact
    {
        public Contact(ContactInfo info) { Info = info; }

        public ContactInfo Info { get; }
        public string Tel => Info.Tel;
        public string Name => Info.Name;

        public override string ToString() => string.IsNullOrEmpty(Name) ? Tel : $"{Name} <{Tel}>";
    }

    /// <summary>A colleague of the user.</summary>
    public class Peer
    {
        public Peer(IPeerFeature parent, string id, Contact contact, string picture = null, string email = null, bool hasVideo = false)
        {
            Parent = parent;
            Id = id;
            Contact = contact;
            Email = email;
        }

        public IPeerFeature Parent { get; }
        public string Id { get; }
        public Contact Contact { get; }
        public string Email { get; }
    }

    /// <summary>A number that can be dialled: digits with an optional leading "+".</summary>
    public class PreparedNumber
    {
        private readonly string text;

        private PreparedNumber(string text) { this.text = text; }

        public static bool TryParseSimpleText(string text, out PreparedNumber number)
        {
            number = text != null && Regex.IsMatch(text, @"^\+?[0-9]+$") ? new PreparedNumber(text) : null;
            return number != null;
        }

        public override string ToString() => text;
    }
}
