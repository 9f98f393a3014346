/*
 * Turns account and extension DTOs into a display name, dialable number and account id, and into
 * device contacts and peers. Each ToPeer method calls the matching CreateContact, which asks the
 * device to create the contact. CreateContact also returns, through an out parameter, the peer id:
 * the account id, then a fixed literal, then the proxy.
 */
using System;
using System.Linq;
using Device.VeldeDor.Client.RestDTO;
using Device.VeldeDor.Client.SupplementaryDTO;
using UC.Common.Branding;
using UC.Common.Contacts;
using UC.Common.Core;
using UC.Common.Device;
using UC.Common.Extensions;

namespace Device.VeldeDor.Client.Extensions
{
    public static class DtoExtensions
    {
        public static (string Name, string Number, string Id) GetNameAndNumberAndId(this AccountInfoResponseDto dto)
        {
            // Only the first feature whose name matches DefaultExtension, ignoring case, is read.
            // When none matches, the attribute loop runs over an empty array.
            var feature = dto.Info.ServiceFeatures.FirstOrDefault(s => s.Name.Equals(nameof(Branding.DefaultExtension), StringComparison.OrdinalIgnoreCase));
            var number = Branding.Current.TryGetStringOrDefault(nameof(Branding.DefaultExtension), string.Empty);
            string uri = null;
            // If several attributes are named Uri, the last one wins, and only its first effective
            // value is taken.
            foreach (var attribute in feature?.Attributes ?? new AccountInfoResponseDto.AttributeDto[0])
            {
                if (attribute.Name == nameof(AccountInfoResponseDto.AttributeDto.Uri))
                {
                    uri = attribute.EffectiveValues[0];
                }
            }

            // Without a Uri attribute, the account's Phone1 is used instead.
            uri = (uri ?? dto.Info.Phone1).ToSafeString();
            // The scheme's first character is compared case-sensitively and added only when absent.
            if (!uri.StartsWith(PeerDto.IdSchemeFirstChar))
            {
                uri = $"{PeerDto.IdSchemeFirstChar}{uri}";
            }

            PreparedNumber _;
            // A value that does not parse as a simple number is replaced by the branding value
            // read above, which defaults to an empty string.
            if (!PreparedNumber.TryParseSimpleText(uri, out _))
            {
                uri = number;
            }

            // The name joins first name, delimiter and last name, then trims both ends.
            return ($"{dto.Info.Firstname}{AccountInfoResponseDto.FirstNameLastNameDelimiter}{dto.Info.Lastname}".Trim(), uri, dto.Info.Id);
        }

        public static Contact CreateContact(this ExtensionListExtendedItemDto s, VeldeDorDevice device, string proxy, out string id)
        {
            id = s.Extension.AccountId + "ENgA"
                + proxy;
            // string.Join treats a null last name as an empty part, so the display name still
            // starts with the first name.
            return device.CreateContact(new ContactInfo(s.Extension.Id,
                    string.Join(ExtensionListExtendedItemDto.FirstNameLastNameDelimiter, s.Extension.Name, s.Extension.LastName))
            {
                LastName = s.Extension.LastName,
                InternalInfo = new ContactInfo.InternalContactInfo()
                {
                    Email = s.AccountEmail,
                    GroupId = s.Extension?.PrimaryGroupName
                }
            });
        }

        public static Peer ToPeer(this ExtensionListExtendedItemDto s, VeldeDorDevice device, string proxy)
        {
            string id;
            var contact = CreateContact(s, device, proxy, out id);
            return new Peer(device.PeerFeature(), id, contact, picture: null, email: s.AccountEmail, hasVideo: false);
        }

        public static Contact CreateContact(this PeerDto s, VeldeDorDevice device, string proxy, out string id)
        {
            id = s.AccountId + "ENgA"
                + proxy;
            return device.CreateContact(new ContactInfo(s.ExtensionId, s.ExtensionName)
            {
                FirstName = s.Firstname,
                LastName = s.Lastname,
                InternalInfo = new ContactInfo.InternalContactInfo()
                {
                    Email = s.Email,
                    GroupId = s.PrimaryGroupName,
                }
            });
        }

        public static Peer ToPeer(this PeerDto s, VeldeDorDevice device, string proxy)
        {
            string id;
            var contact = CreateContact(s, device, proxy, out id);
            return new Peer(device.PeerFeature(), id, contact, picture: null, email: s.Email, hasVideo: false);
        }
    }
}
