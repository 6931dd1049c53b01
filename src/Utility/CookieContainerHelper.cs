using System;
using System.Collections.Generic;
using System.Collections;
using System.Net;
using System.Reflection;
namespace Peltano.Cloud.Outlook.AddIn.Utility
{
    public static class CookieContainerHelper
    {
        /// <summary>
        /// CookieContainer has no public way to list its cookies. This method walks the container's
        /// private per-domain table to collect them.
        /// </summary>
        public static List<Cookie> List(this CookieContainer container)
        {
            var cookies = new List<Cookie>();

            // This depends on the .NET Framework private field m_domainTable. If a runtime lacks
            // that field, the call throws.
            var table = (Hashtable)container.GetType().InvokeMember("m_domainTable",
                                      BindingFlags.NonPublic |
             BindingFlags.GetField |
         BindingFlags.Instance,
                                      null,
                                      container,
                                      new object[] { });

            foreach (var key in table.Keys)
            {
                Uri uri = null;
                var domain = key as string;

                if (domain == null)
                    continue;

                // A leading dot marks a domain cookie. It is stripped so a host URI can be built
                // from the key.
                if (domain.StartsWith("."))
                    domain = domain.Substring(1);

                if (!Uri.TryCreate(string.Format("https://{0}/", domain), UriKind.RelativeOrAbsolute, out uri))
                    continue;

                // The https lookup finds the secure cookies and the others too. If it finds any
                // cookies, the http lookup for that domain is skipped.
                if (container.GetCookies(uri).Count > 0)
                {
                    // Only cookies whose Domain, leading dot aside, equals the key, with its leading
                    // dot removed, are kept.
                    foreach (Cookie cookie in container.GetCookies(uri))
                        if (cookie.Domain.TrimStart('.') == domain)
                            cookies.Add(cookie);
                    continue;
                }

                if (!Uri.TryCreate(string.Format("http://{0}/", domain), UriKind.RelativeOrAbsolute, out uri))
                    continue;

                foreach (Cookie cookie in container.GetCookies(uri))
                    if (cookie.Domain.TrimStart('.') == domain)
                        cookies.Add(cookie);
            }

            return cookies;
        }
    }
}
