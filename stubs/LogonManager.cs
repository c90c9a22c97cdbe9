// Stand-in for Passport's sign-in client (Microsoft.Crm.Passport.IdCrl): Passport can't be had here, so any
// user with a name and a password is signed in and gets a ticket naming that user.
using System;
using System.Collections.Generic;

namespace Microsoft.Crm.Passport.IdCrl
{
    public class LogonManager : IDisposable
    {
        // Passport ticket -> user
        private static readonly Dictionary<string, string> s_tickets = new Dictionary<string, string>();

        public string Logon(Guid serviceId, string userName, string password, string partner, string policy, string environment)
        {
            if (String.IsNullOrEmpty(userName) || String.IsNullOrEmpty(password))
            {
                throw new UnauthorizedAccessException("Passport refused the sign-in: a user name and a password are required");
            }
            string ticket = "t=" + Guid.NewGuid().ToString("N") + "&p=" + userName;
            s_tickets[ticket] = userName;
            return ticket;
        }

        internal static string TicketUser(string ticket)
        {
            string user;
            return s_tickets.TryGetValue(ticket ?? "", out user) ? user : null;
        }

        public void Dispose()
        {
        }
    }
}
