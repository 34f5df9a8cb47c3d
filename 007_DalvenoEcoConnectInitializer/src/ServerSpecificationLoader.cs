/*
 * Reads server endpoints from app settings and turns each braced, pipe-separated entry into a
 * ServerSpecification. Initialise must run first: it sets the default, with a built-in fallback,
 * then adds any alternates to an observable collection. Default and current start as the same
 * object, so IsUsingAltServer stays false until a caller assigns another instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;

namespace Dalveno.EcoConnect.Initializer;

public class ServerSpecificationLoader
{
	private readonly ObservableCollection<ServerSpecification> _altServers = [];

	public ServerSpecification DefaultServerEndpoint { get; internal set; }
	public ServerSpecification CurrentServerEndpoint { get; set; }
	public string RestfulBaseUri { get; set; }

	public ObservableCollection<ServerSpecification> AltServers => _altServers;

	public void Initialise()
	{
		ConfigureDefaultUri();
		ConfigureAltUris();
	}
	private void ConfigureAltUris()
	{
		string altList = ConfigurationManager.AppSettings["AltServerList"];
		if (string.IsNullOrEmpty(altList)) return;
		List<string> altServers = SplitServerList(altList);
		foreach (string svr in altServers)
		{
			ServerSpecification endpoint = BuildEndpoint(svr);
			if (endpoint != null) _altServers.Add(endpoint);
		}

	}
	/// <summary>
	/// Build endpoint from string of format {name|short name|endpoint}
	/// </summary>
	private ServerSpecification BuildEndpoint(string server)
	{
		List<string> parts = server.Split(["|"], StringSplitOptions.RemoveEmptyEntries).ToList();
		ServerSpecification endpoint = new();
		// One-part or four-plus-part entries are skipped; empty segments are removed first, so
		// "A||u" counts as two parts and leaves ShortName null.
		if (parts.Count != 3 && parts.Count != 2) return null;
		endpoint.Name = parts[0];
		endpoint.Uri = parts[^1];
		if (parts.Count == 3) endpoint.ShortName = parts[1];
		return endpoint;
	}

	private List<string> SplitServerList(string altList)
	{
		return altList.Split(["{", "}"], StringSplitOptions.RemoveEmptyEntries).ToList();
	}

	private void ConfigureDefaultUri()
	{
		string serverUri = ConfigurationManager.AppSettings["DefaultServer"];
		if (string.IsNullOrEmpty(serverUri)) serverUri = "{primary.example|prod|https://primary.example}";
		// If the setting does not parse, DefaultServerEndpoint becomes null.
		DefaultServerEndpoint = BuildEndpoint(serverUri.Trim('{', '}'));
		CurrentServerEndpoint = DefaultServerEndpoint;
		RestfulBaseUri = ConfigurationManager.AppSettings["RestfulBaseUrl"];
	}
	/// <summary>
	/// This compares references, so an alternate with identical values still counts as alternate.
	/// </summary>
	public bool IsUsingAltServer => CurrentServerEndpoint != DefaultServerEndpoint;
}

public class ServerSpecification
{
	public string Name { get; set; }
	public string Uri { get; set; }
	public string ShortName { get; set; }
}
