/*
 * Builds the app's router in code rather than markup: pages are found by their route attributes in
 * the assembly that holds MauiProgram, each matched page renders inside MainLayout unless it names
 * its own layout, and focus moves to the page's first h1 after each navigation.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using VideoBox.Views.Layout;

namespace VideoBox.Views;

public class Routes : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Router>(0);
        builder.AddAttribute(1, nameof(Router.AppAssembly), typeof(MauiProgram).Assembly);
        builder.AddAttribute(2, nameof(Router.Found), (RenderFragment<RouteData>)(routeData => found =>
        {
            // Sequence numbers start again at 0 because this fragment writes to its own builder.
            found.OpenComponent<RouteView>(0);
            found.AddAttribute(1, nameof(RouteView.RouteData), routeData);
            found.AddAttribute(2, nameof(RouteView.DefaultLayout), typeof(MainLayout));
            found.CloseComponent();
            found.OpenComponent<FocusOnNavigate>(3);
            found.AddAttribute(4, nameof(FocusOnNavigate.RouteData), routeData);
            found.AddAttribute(5, nameof(FocusOnNavigate.Selector), "h1");
            found.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
