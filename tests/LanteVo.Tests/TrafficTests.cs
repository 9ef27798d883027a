/*
 * Exercises the traffic pages against data files served from the harness data folder: tunnel
 * journey times chosen by GPS fix, and camera snapshots grouped by region. Tests rewrite those
 * files with Phone.WriteData and press the toolbar refresh to watch the view models reload. One
 * test swaps a camera image for a named pipe to prove the detail list does not wait for images.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LanteVo.Data;
using LanteVo.ViewModels;
using LanteVo.Views;
using Xam.Plugin.TabView;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xunit;

namespace LanteVo.Tests
{
    public class TrafficTests
    {
        [Fact]
        public void TunnelTimesShowThePointNearestTheFixAndTheTappedRow()
        {
            // With this fix the selected pin becomes "Nathan Road, Jordan". Its times fill the hk_
            // labels, and tab 1 is selected.
            var device = Phone.Start(gps: "22.3049,114.1717");
            var page = Assert.IsType<TunnelPage>(device.Screen());
            var vm = (TunnelViewModel)page.BindingContext;
            var map = page.Find<Map>("map");
            Phone.Until(() => map.SelectedPin != null);

            Assert.Equal(new[] { "H1", "H2", "H3" }, vm.ToKL.Select(x => x.Id));
            Assert.Equal(new[] { "K1", "K2", "K3" }, vm.ToHK.Select(x => x.Id));
            // Six pins, one for each point in both direction lists.
            Assert.Equal(6, map.Pins.Count);
            Assert.Equal("Nathan Road, Jordan", map.SelectedPin.Label);
            Assert.Equal("West: 7, Cross-Harbour: 21, East: 17", map.SelectedPin.Address);
            Assert.Equal(1, page.Find<TabViewControl>("tab").SelectedTabIndex);
            Assert.Equal("7", page.Find<Label>("hk_wh").Text);
            // For this pin the western time 7 shows green, the cross-harbour time 21 shows red and
            // the eastern time 17 shows gray.
            Assert.Equal(Color.Green, page.Find<Label>("hk_wh").TextColor);
            Assert.Equal(Color.Red, page.Find<Label>("hk_ch").TextColor);
            Assert.Equal(Color.Gray, page.Find<Label>("hk_eh").TextColor);

            // Tapping the first Kowloon-bound row moves the map selection to that point and
            // switches to tab 0.
            page.Find<ListView>("lstKL").NotifyRowTapped(0);

            Assert.Equal("Harcourt Road, Admiralty", map.SelectedPin.Label);
            Assert.Equal("West: 9, Cross-Harbour: 18", map.SelectedPin.Address);
            Assert.Equal(0, page.Find<TabViewControl>("tab").SelectedTabIndex);
            Assert.Equal("9", page.Find<Label>("kl_wh").Text);
            // The Admiralty point has no eastern time, so the label shows "--" in the default
            // colour.
            Assert.Equal("--", page.Find<Label>("kl_eh").Text);
            Assert.Equal(Color.Default, page.Find<Label>("kl_eh").TextColor);

            // Rewrites the served tunnel file so the value 7 becomes 30. The refresh must then
            // update both the label and the selected pin's address.
            Phone.WriteData("lantevo/tunels.json", System.IO.File.ReadAllText(System.IO.Path.Combine(Phone.DataFolder, "lantevo/tunels.json")).Replace("\"journey_data\": 7,", "\"journey_data\": 30,"));
            page.PressToolbar();
            Phone.Until(() => page.Find<Label>("hk_wh").Text == "30");
            Assert.Equal("West: 30, Cross-Harbour: 21, East: 17", map.SelectedPin.Address);

            // Puts an estimation with loc_id H0 and empty data at the front of the list. After the
            // refresh the list grows to four and the new first row reports a null Id.
            Phone.WriteData("lantevo/tunels.json", File.ReadAllText(Path.Combine(Phone.DataFolder, "lantevo/tunels.json")).Replace("\"Estimations\": [", "\"Estimations\": [{ \"loc_id\": \"H0\", \"data\": [] },"));
            page.PressToolbar();
            Phone.Until(() => vm.ToKL.Count == 4);
            Assert.Equal(new[] { null, "H1", "H2", "H3" }, vm.ToKL.Select(x => x.Id));
        }

        [Fact]
        public void TunnelTimesUseTheCentralPointForAFixOutsideHongKong()
        {
            // A fix far outside Hong Kong must still select a pin, namely the Admiralty point.
            var device = Phone.Start(gps: "35.6812,139.7671");
            var map = device.Screen().Find<Map>("map");
            Phone.Until(() => map.SelectedPin != null);

            Assert.Equal("Harcourt Road, Admiralty", map.SelectedPin.Label);
        }

        [Fact]
        public void CamerasListRegionsThenTheTappedRegionsCamerasNearestFirst()
        {
            var device = Phone.Start();
            var page = device.Open<SnapshotPage>("//driving/traffic/snapshot");
            var vm = (SnapsnotViewModel)page.BindingContext;
            Phone.Until(() => vm.GroupedSnapshots != null);
            // Regions appear in this order before any of them is tapped.
            Assert.Equal(new[] { "Hong Kong Island", "Kowloon", "New Territories" }, vm.GroupedSnapshots.Select(g => g.Key));

            // One camera's image stalls on the network: its file is a pipe that the test writes
            // to once the cameras show.
            var image = Path.Combine(Phone.DataFolder, "lantevo/cameras/K502F.png");
            // The original bytes are kept both to feed the pipe later and to restore the real
            // file.
            var bytes = File.ReadAllBytes(image);
            File.Delete(image);
            // Opening a FIFO for reading blocks until a writer opens it, so any load of this image
            // stalls.
            Process.Start("mkfifo", image).WaitForExit();
            // Request count before the tap; after the finally block exactly one more request for
            // this image is expected.
            var stalled = Phone.Requests("lantevo/cameras/K502F.png");
            var watch = Stopwatch.StartNew();
            Page detail;
            SnapsnotViewModel detailVm;
            string screen;
            try
            {
                // Row 1 is the Kowloon region.
                page.Find<ListView>().NotifyRowTapped(1);
                Phone.Until(() => device.Screen() is SnapshotDetailPage);
                detail = device.Screen();
                detailVm = (SnapsnotViewModel)detail.BindingContext;
                Phone.Until(() => detailVm.Snapshots != null);
                // The screen is captured while the image is still blocked.
                screen = device.Draw();
            }
            finally
            {
                // Writing to the pipe blocks until the app's reader opens it, so the write runs on
                // a task capped at ten seconds. The pipe is then deleted and the real file is
                // written back for later loads.
                System.Threading.Tasks.Task.Run(() => File.WriteAllBytes(image, bytes)).Wait(TimeSpan.FromSeconds(10));
                File.Delete(image);
                File.WriteAllBytes(image, bytes);
            }
            // The stopwatch spans the whole try block. If the list had waited for the stalled
            // image, this would reach five seconds or more.
            Assert.True(watch.Elapsed.TotalSeconds < 5, "the cameras waited for an image");
            Phone.Until(() => Phone.Requests("lantevo/cameras/K502F.png") == stalled + 1);

            Assert.Equal("Kowloon", detail.Title);
            Assert.Equal(new[] { "K502F", "K109F" }, detailVm.Snapshots.Select(s => s.Key));
            Assert.Contains("- Image: loaded | Cross-Harbour Tunnel Hung Hom Toll Plaza", screen);
            Assert.Contains("- Image: loaded | Nathan Road near Argyle Street", screen);
            var loads = Phone.Requests("lantevo/cameras/K502F.png");
            // Refresh on the detail page must fetch this image exactly once more.
            detail.PressToolbar();
            Phone.Until(() => Phone.Requests("lantevo/cameras/K502F.png") == loads + 1);

            var map = detail.Find<Map>("map");
            Assert.Equal(2, map.Pins.Count);
            // Clicking the second pin must select its snapshot in the view model and make that
            // same pin the map's selection.
            map.SendPinClicked(map.Pins[1]);
            Assert.Equal("K109F", detailVm.SelectedSnapshot.Key);
            Assert.Same(map.Pins[1], map.SelectedPin);
        }
    }
}
