/*
 * Declares the operations a workspace manager must offer. These cover loading and refreshing a
 * layouts list with a change event, and opening, saving, closing and deleting workspaces. They
 * also cover building product views and controlling the main menu and welcome screen. Only
 * signatures are given, so call order and shared state rest with each implementation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalveno.EcoConnect2.ECCommonServices.Model.Layouts;
using Dalveno.EcoConnect2.ECCommonServices.Product;

namespace Dalveno.EcoConnect2.ECCommonServices.Workspace;

public interface IWorkspaceManager
{
	void InitialiseLayoutsModel();
	void UpdateLayoutsList();
	event EventHandler LayoutsListUpdated;
	bool IsLayoutsListInitialised { get; }
	List<WorkspaceSummary> GetAvailableWorkspaces();
	WorkspaceSummary GetWorkspaceSummaryByName(string workspaceName);
	void Logout();
	void OpenLayoutById(long id);
	void OpenNewLayout();
	void ReshowWelcomeScreen();
	void SetMainMenuVisibility(bool isEnabled);
	void CloseToolView();
	bool CanSaveWorkspace();
	/// <summary>
	/// The id is nullable, so callers may pass none; how null is handled is up to the
	/// implementation.
	/// </summary>
	string SaveWorkspaceAs(string name, long? id);
	string GetCurrentWorkspaceName();
	IProductViewer BuildProductView(string contentClass, string contentState);
	void OpenNewProductView(string contentClass, string contentState, string initialName, bool isActiveDocument);
	void CloseCurrentWorkspace();
	Task<bool> DeleteWorkspace(long workspaceId);
}
