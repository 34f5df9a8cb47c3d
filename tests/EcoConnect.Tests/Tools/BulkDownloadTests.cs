/*
 * Exercises the bulk download view model against the fixture's bulk task service. The search test
 * creates a task through the service, searches from an hour back and polls until the list is
 * shown. The rule tests change the selected products, dates and email address, and read CanRequest
 * and the derived date range after each change.
 */
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect3.EcoConnectBulkTaskSvc;
using Dalveno.EcoConnect3.EcoConnectBulkTaskSvc.Models;
using Dalveno.EcoConnect3.ECModBulkDownload.ViewModel;
using EcoConnect.Tests.Support;
using Xunit;

namespace EcoConnect.Tests.Tools;

// BulkDownloadViewModel's request and polling paths start a DispatcherTimer (WPF), so only the
// search path and the request rules run here.
[Collection(MintakaServerCollection.Name)]
public class BulkDownloadTests
{
    public BulkDownloadTests(MintakaServerFixture fixture)
    {
        fixture.Connect<EcoConnectBulkTaskService>();
    }

    [Fact]
    public async Task Search_ListsTheTasksOfThePeriodWithProgressAndResultLink()
    {
        // Creates one bulk task for product 1 over a single day. The returned id is nullable,
        // hence id.Value below.
        var id = await EcoConnectBulkTaskService.SendBulkTaskRequest(new BulkTaskRequestModel
        {
            ProductIdList = new[] { new ProductIdWithUnit { ProductId = 1 } },
            StartTime = "2024-01-01T00:00:00Z", EndTime = "2024-01-02T00:00:00Z", EmailAddress = "tester@example.org"
        });
        var vm = BulkDownloadViewModel.GetInstance();
        // A search window starting an hour ago covers the task just created.
        vm.SearchStartTime = DateTime.Now.AddHours(-1);

        vm.SearchCommand.Execute(null);
        // Polls every 50 ms for at most 100 rounds, about five seconds. If the list never shows,
        // the assertions below fail.
        for (int i = 0; i < 100 && !vm.ShowList; i++)
            await Task.Delay(50);

        var task = Assert.Single(vm.BulkTaskInfos, t => t.TaskId == id);
        // The finished task reports Progress 1 while the service reports status DONE.
        Assert.Equal(1, task.Progress);
        Assert.Equal("DONE", (await EcoConnectBulkTaskService.GetBulkTaskInfoById(id.Value)).Status);
        Assert.EndsWith($"/bulktasks/{id}/result", task.ResultUrl);
        // ClearAll hides the list and resets the search start to null.
        vm.ClearAllCommand.Execute(null);
        Assert.False(vm.ShowList);
        Assert.Null(vm.SearchStartTime);
    }

    [Fact]
    public void CanRequest_NeedsAProductAValidEmailAndStartBeforeEnd()
    {
        var vm = BulkDownloadViewModel.GetInstance();
        var first = new ProductSummary { ProductId = 1, DataStart = new DateTime(2024, 1, 1), DataEnd = new DateTime(2024, 1, 5) };
        var second = new ProductSummary { ProductId = 2, DataStart = new DateTime(2023, 6, 1), DataEnd = new DateTime(2024, 1, 3) };
        vm.EmailAddress = "tester@example.org";
        vm.RequestStartTime = new DateTime(2024, 1, 2);
        vm.RequestEndTime = new DateTime(2024, 1, 3);
        // A valid email and range are not enough while no product is selected.
        Assert.False(vm.CanRequest);

        vm.SelectedProduct = first;
        // Selecting a second product adds to the first instead of replacing it, as the range below
        // shows.
        vm.SelectedProduct = second;
        Assert.True(vm.CanRequest);
        // Worked: the range runs from the earliest DataStart (second, 2023-06-01) to the latest
        // DataEnd (first, 2024-01-05).
        Assert.Equal(new DateTime(2023, 6, 1), vm.AvailableStartDate);
        Assert.Equal(new DateTime(2024, 1, 5), vm.AvailableEndDate);

        // A start equal to the end counts as a date error, so the start must be strictly before
        // the end.
        vm.RequestEndTime = vm.RequestStartTime;
        Assert.True(vm.ShowDateError);
        Assert.False(vm.CanRequest);

        vm.RequestEndTime = new DateTime(2024, 1, 3);
        // An address with nothing after "@" fails validation and blocks CanRequest, although
        // products and dates are valid.
        vm.EmailAddress = "tester@";
        Assert.Equal("Invalid Email Address", vm.EmailValidationMessage);
        Assert.False(vm.CanRequest);

        vm.DeleteSelectedProduct(first);
        vm.DeleteSelectedProduct(second);
        vm.EmailAddress = "tester@example.org";
        // With every product removed, CanRequest stays false even though the email and dates are
        // valid again.
        Assert.False(vm.HasProducts);
        Assert.False(vm.CanRequest);
    }

    [Fact]
    public void DeletedProduct_CanBePickedAgain_AndNoProductsGiveNoDateRange()
    {
        var vm = BulkDownloadViewModel.GetInstance();
        var product = new ProductSummary { ProductId = 1, DataStart = new DateTime(2024, 1, 1), DataEnd = new DateTime(2024, 1, 5) };
        vm.SelectedProduct = product;
        vm.DeleteSelectedProduct(product);
        // Removing the only product clears both ends of the available range to null.
        Assert.Null(vm.AvailableStartDate);
        Assert.Null(vm.AvailableEndDate);

        // A deleted product can be selected again; the final delete leaves no product selected.
        vm.SelectedProduct = product;
        Assert.True(vm.HasProducts);
        vm.DeleteSelectedProduct(product);
    }
}
