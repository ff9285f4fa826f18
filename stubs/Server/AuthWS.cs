// Stand-in for the back end: the AuthWS endpoints (login and passwords).
using CalbeVo;
using System;
using System.Linq;

namespace Server
{
    public partial class BackEnd
    {
        private void MapAuth()
        {
            endpoints["AuthWS/UserAppLogin"] = call =>
            {
                UserAppLoginRequest request = call.Read<UserAppLoginRequest>();
                User user = Store.UserByName(request.Username);
                if (user == null || string.IsNullOrEmpty(request.Password) || user.Password != request.Password)
                {
                    return Refuse("Username o password non corretti");
                }
                if (!user.IsActive)
                {
                    return Refuse("Utente non attivo");
                }
                if (user.RecoveryPassword)
                {
                    return Refuse("La password è scaduta: è necessario modificarla", 501);
                }

                string access = Guid.NewGuid().ToString("N");
                Store.Sessions[access] = user.Id;
                return Ok(new UserClient(user), access, Guid.NewGuid().ToString("N"));
            };

            endpoints["AuthWS/ModifyExpiredPassword"] = call =>
            {
                ModifyExpiredPasswordRequest request = call.Read<ModifyExpiredPasswordRequest>();
                User user = Store.UserByName(request.Username);
                if (user == null || user.Password != request.OldPassword)
                {
                    return Refuse("Credenziali non corrette");
                }
                if (string.IsNullOrEmpty(request.NewPassword) || request.NewPassword == request.OldPassword)
                {
                    return Refuse("La nuova password deve essere diversa dalla vecchia");
                }

                user.Password = request.NewPassword;
                user.RecoveryPassword = false;
                user.LastDateChangePassword = DateTime.UtcNow;
                return Ok();
            };

            endpoints["AuthWS/CheckCompanyExist"] = call => Ok(Store.CompanyByVat(call.Read<CheckCompanyExistRequest>().CompanyVAT) != null);

            endpoints["AuthWS/RegisterAccount"] = call =>
            {
                RegisterAccountRequest request = call.Read<RegisterAccountRequest>();
                if (Store.UserByName(request.Email) != null)
                {
                    return Refuse("Email già registrata");
                }

                Company company = request.CompanyExist ? Store.CompanyByVat(request.CompanyVAT) : null;
                if (company == null && !request.IsPrivate)
                {
                    company = new Company { Id = Store.Companies.Count + 1, Guid = Guid.NewGuid().ToString(), CompanyName = request.CompanyName, VAT = request.CompanyVAT, RegisteredOffice = request.RegisteredOffice, Website = request.Website, Phone = request.Phone, Email = request.Email, CreationDate = DateTime.UtcNow };
                    Store.Companies.Add(company);
                }

                // The first login asks to change the temporary password.
                User user = new User
                {
                    Id = Store.Users.Max(x => x.Id) + 1, Guid = Guid.NewGuid().ToString(), Username = request.Email, Email = request.Email,
                    Password = Guid.NewGuid().ToString("N").Substring(0, 10), RecoveryPassword = true, Name = request.Name, Surname = request.Surname,
                    IsActive = true, IsPrivate = request.IsPrivate, UserType = "USER", RoleId = 1, InformationPrivacy = true,
                    NewsletterPrivacy = request.Newsletter, CreationDate = DateTime.UtcNow, CompanyId = company?.Id ?? 0,
                    CompanyName = company?.CompanyName, CompanyVAT = company?.VAT
                };
                Store.Users.Add(user);
                Store.SendMail(user.Email, "Benvenuto", $"Il tuo account è stato creato. Username: {user.Username}, la tua password temporanea è: {user.Password}");
                return Ok();
            };

            // The public colleagues of the caller's company.
            endpoints["AuthWS/GetAddresBookUser"] = call => Ok(Store.Users
                .Where(x => x.CompanyId == call.User.CompanyId && x.Id != call.User.Id && x.IsActive && x.Visibility == UserVisibility.Public)
                .OrderBy(x => x.Surname).ThenBy(x => x.Name).Select(x => new UserClient(x)).ToList());

            endpoints["AuthWS/GetConnectedUserInfo"] = call => Ok(new UserClient(call.User));

            endpoints["AuthWS/UpdateUserInfo"] = call =>
            {
                UpdateUserInfoRequest request = call.Read<UpdateUserInfoRequest>();
                if (string.IsNullOrWhiteSpace(request.Name) || string.IsNullOrWhiteSpace(request.Surname))
                {
                    return Refuse("Nome e cognome sono obbligatori");
                }

                User user = call.User;
                user.Name = request.Name.Trim();
                user.Surname = request.Surname.Trim();
                user.PhoneNumber = request.PhoneNumber?.Trim();
                user.AddressHQ = request.AddressHQ;
                user.AddressRegisteredOffice = request.AddressRegisteredOffice;
                user.AddressShipment = request.AddressShipment;
                user.Visibility = request.Visibility;
                user.ExternalCode = request.ExternalCode;
                if (request.NewsLetterChanged)
                {
                    user.NewsletterPrivacy = request.NewsLetterValue;
                    user.NewsletterAcceptDate = request.NewsLetterValue ? DateTime.UtcNow : (DateTime?)null;
                }
                return Ok();
            };

            endpoints["AuthWS/ModifyPassword"] = call =>
            {
                ModifyPasswordRequest request = call.Read<ModifyPasswordRequest>();
                if (call.User.Password != request.OldPassword)
                {
                    return Refuse("La vecchia password non è corretta");
                }
                if (string.IsNullOrEmpty(request.NewPassword) || request.NewPassword == request.OldPassword)
                {
                    return Refuse("La nuova password deve essere diversa dalla vecchia");
                }

                call.User.Password = request.NewPassword;
                call.User.LastDateChangePassword = DateTime.UtcNow;
                return Ok();
            };

            endpoints["AuthWS/UpdateUserDataTransmissionType"] = call =>
            {
                UserDataTransmissionType type = call.Read<UpdateUserDataTransmissionTypeRequest>().TransmissionType;
                if (type < UserDataTransmissionType.Always || type > UserDataTransmissionType.Manual)
                {
                    return Refuse("Valore non valido");
                }

                call.User.DataTransmissionType = (int)type;
                return Ok();
            };

            endpoints["AuthWS/RecoveryPassword"] = call =>
            {
                RecoveryPasswordRequest request = call.Read<RecoveryPasswordRequest>();
                User user = Store.Users.Find(x => x.IsActive && string.Equals(x.Email, request.Email, StringComparison.OrdinalIgnoreCase));
                if (user == null)
                {
                    return Refuse("Email non trovata");
                }

                // A temporary password, which the next login asks to change.
                user.Password = Guid.NewGuid().ToString("N").Substring(0, 10);
                user.RecoveryPassword = true;
                Store.SendMail(user.Email, "Recupero password", $"La tua password temporanea è: {user.Password}");
                return Ok();
            };
        }
    }
}
