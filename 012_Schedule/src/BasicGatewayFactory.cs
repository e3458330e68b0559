/*
 * Builds a BasicGateway from SettingTable.xml. It reads the Gateway, GatewayUser and
 * GatewayPassword children of a Settings root, and sets each value only if exactly one such child
 * exists and its text is not blank. A missing file or element leaves that value null instead of
 * failing, but malformed XML makes XDocument.Load throw. For example,
 * <Settings><Gateway>h</Gateway><GatewayUser>u</GatewayUser></Settings> sets the address and
 * username and leaves the password null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Linq;

namespace com.fennozo.Gateway
{
    internal class BasicGatewayFactory : IGatewayFactory
    {
        public ProxyGateway Build()
        {
            string gatewayAddress = string.Empty;
            string gatewayUsername = string.Empty;
            string gatewayPassword = string.Empty;
            string strFile = "SettingTable.xml";
            string strSettingsNode = "Settings";
            string strGatewayNode = "Gateway";
            string strGatewayUser = "GatewayUser";
            string strGatewayPassword = "GatewayPassword";

            XDocument? settingDoc = null;
            IEnumerable<XElement>? settingNodes = null;
            XElement? gatewayNode = null;
            XElement? gateUser = null;
            XElement? gatePassword = null;

            // Created before any checks so every path returns a gateway, even an unconfigured one.
            ProxyGateway proxyGateway = new BasicGateway();

            // A relative path, so it is resolved against the process's current directory, not the
            // executable's folder.
            if (File.Exists(strFile))
            {
                settingDoc = XDocument.Load(strFile);
                if (settingDoc != null)
                {
                    // Elements on a document sees only the root element, so a count of one means
                    // the root is named Settings.
                    settingNodes = settingDoc.Elements(strSettingsNode);
                    if (settingNodes != null && settingNodes.Count() == 1)
                    {
                        // Two or more Gateway children fail this test and the address is skipped
                        // rather than one being picked, so SingleOrDefault below cannot throw.
                        if (settingDoc.Elements(strSettingsNode).Elements(strGatewayNode).Count() == 1)
                        {
                            gatewayNode = settingDoc.Elements(strSettingsNode).Elements(strGatewayNode).SingleOrDefault();
                            if (gatewayNode != null)
                            {
                                // Value joins the text of all descendants, so nested markup inside
                                // Gateway is flattened into one string.
                                gatewayAddress = gatewayNode.Value;
                                // The setters throw on blank input, so an empty <Gateway/> or
                                // whitespace-only text is skipped here instead of raising
                                // ArgumentNullException.
                                if (!string.IsNullOrWhiteSpace(gatewayAddress))
                                {
                                    proxyGateway.SetGatewayAddress(gatewayAddress);
                                }
                            }
                        }
                        if (settingDoc.Elements(strSettingsNode).Elements(strGatewayUser).Count() == 1)
                        {
                            gateUser = settingDoc.Elements(strSettingsNode).Elements(strGatewayUser).SingleOrDefault();
                            if (gateUser != null)
                            {
                                gatewayUsername = gateUser.Value;
                                if (!string.IsNullOrWhiteSpace(gatewayUsername))
                                {
                                    proxyGateway.SetGatewayUsername(gatewayUsername);
                                }
                            }
                        }
                        if (settingDoc.Elements(strSettingsNode).Elements(strGatewayPassword).Count() == 1)
                        {
                            gatePassword = settingDoc.Elements(strSettingsNode).Elements(strGatewayPassword).SingleOrDefault();
                            if (gatePassword != null)
                            {
                                gatewayPassword = gatePassword.Value;
                                if (!string.IsNullOrWhiteSpace(gatewayPassword))
                                {
                                    proxyGateway.SetGatewayPassword(gatewayPassword);
                                }
                            }
                        }
                    }
                }
            }

            return proxyGateway;
        }
    }
}
