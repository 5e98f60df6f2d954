/*
 * Shows a looping sequence of credits pages in a UI Toolkit document, fading each page in, holding
 * it, then fading it out. OnEnable finds the container element, rebuilds the whole page list with
 * BuildCreditsPages and calls PrepareNextPage, which shows the first page on the first enable.
 * Each frame, Update advances pageTime and derives one opacity from it for every label on the
 * current page. When the fade-out ends, Update calls PrepareNextPage, which swaps the container's
 * labels for the next page's and resets the timer. Font sizes are recomputed every frame from the
 * screen width and a per-label multiplier kept in each label's userData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Needs a UIDocument on the same GameObject whose tree holds an element named "CreditsContainer",
/// or OnEnable fails when it looks the element up.
/// </summary>
public class CreditsScript : MonoBehaviour
{
    /// <summary>
    /// Seconds since the current page was built. Update adds to it and PrepareNextPage sets it back
    /// to 0.
    /// </summary>
    float pageTime;
    /// <summary>
    /// Length in seconds of both the fade-in and the fade-out, so a page is on screen for
    /// displayDuration plus twice this value.
    /// </summary>
    float fadeDuration = 1.0f;
    /// <summary>
    /// Seconds of full opacity between the two fades. PrepareNextPage overwrites it with each
    /// page's PageTime, so this initial value is never used for timing.
    /// </summary>
    float displayDuration = 3.0f;
    /// <summary>
    /// Starts at -1 so the first PrepareNextPage call moves it to 0. OnEnable does not reset it, so
    /// re-enabling the component resumes with the page after the last one shown.
    /// </summary>
    int currentPage = -1;

    /// <summary>
    /// Order matters here: the container must be found before PrepareNextPage clears and fills it,
    /// and the page list must exist before PrepareNextPage indexes it.
    /// </summary>
    void OnEnable()
    {
        VisualElement root = GetComponent<UIDocument>().rootVisualElement;

        creditsContainer = root.Q<VisualElement>("CreditsContainer");

        BuildCreditsPages();
        PrepareNextPage();
    }

    /// <summary>
    /// Holds only the labels of the page on screen. Update restyles it each frame and
    /// PrepareNextPage replaces its contents.
    /// </summary>
    VisualElement creditsContainer;
    /// <summary>
    /// Mirrors the container's children so Update can loop over the labels without querying the
    /// visual tree.
    /// </summary>
    List<Label> creditsLabels = new List<Label>();

    // Update is called once per frame
    void Update()
    {
        // With the default values (fade 1, hold 3), the page fades in from 0 to 1 s, holds from 1
        // to 4 s, fades out from 4 to 5 s, and moves on just after 5 s.
        pageTime += Time.deltaTime;
        // Current page state...
        // Fade-in
        float opacity = 1.0f;
        // Example: at pageTime 0.25 with fadeDuration 1, opacity is 0.25.
        if (pageTime < fadeDuration)
        {
            opacity = pageTime / fadeDuration;
        }
        // Display wait
        // Fade-out
        if (pageTime > displayDuration + fadeDuration)
        {
            // Example with hold 3 and fade 1: at pageTime 4.5 opacity is 1 - (4.5 - 3 - 1) / 1 =
            // 0.5. It goes negative once pageTime passes 5.
            opacity = 1.0f - (pageTime - displayDuration - fadeDuration) / fadeDuration;
        }
        // Page complete
        if (opacity < 0.0f)
        {
            // The page is built during this frame, and the loop below then gives its new labels
            // opacity 0. The next page therefore starts invisible and fades in from the following
            // frame.
            opacity = 0.0f;
            PrepareNextPage();
        }

        // Base text size in the UI's font-size units at a 1920-pixel-wide screen.
        float arcadeFontSize = 35.0f;

        // Scales text with screen width only. Screen height has no effect.
        float zoomAdjust = Screen.width / 1920.0f;

        // Example: at 1280 px wide, 35 × 0.667 ≈ 23.3, which stays inside the range. At 3840 px,
        // 70 is clamped to 42, and at 480 px, 8.75 is raised to 10. The clamp applies before each
        // label's multiplier, so a final size can still go past 42.
        float fontSize = Mathf.Clamp(arcadeFontSize * zoomAdjust, 10.0f, 42.0f);


        foreach (Label label in creditsLabels)
        {
            label.style.opacity = opacity;
            // Unboxes the float that PrepareNextPage stored. Any label added to this list without
            // a boxed float in userData would make this cast throw.
            float localFontMod = (float)label.userData;
            // Example at 1920 px: an arcade item with FontSize 4 gets 35 × 4 = 140. A proportional
            // item with FontSize 1 stores 1.5 and gets 52.5.
            label.style.fontSize = fontSize * localFontMod;
        }
    }

    /// <summary>
    /// Changes currentPage, the container's children, creditsLabels, displayDuration and pageTime
    /// together. Update relies on all five matching the same page.
    /// </summary>
    void PrepareNextPage()
    {
        // Advance to next page
        currentPage++;
        // Wraps back to the first page after the last one, so the sequence repeats without end.
        if (currentPage >= creditsPages.Count)
        {
            currentPage = 0;
        }

        // Get new page
        creditsContainer.Clear();
        // Cleared alongside the container so Update never restyles labels that have been removed
        // from the tree.
        creditsLabels.Clear();
        CreditsPage page = creditsPages[currentPage];
        // Sets only the hold time. The fades add 2 × fadeDuration, so a page with PageTime 8 is
        // visible for 10 s.
        displayDuration = page.PageTime;
        foreach (CreditsItem item in page.CreditsItems)
        {
            Label creditsLabel = new Label(item.Text);
            // Items without a colour set no inline colour, leaving it to whatever the USS class
            // applies.
            if (item.Color.HasValue)
            {
                creditsLabel.style.color = new StyleColor(item.Color.Value);
            }
            // Centres each line of text within its label.
            creditsLabel.style.unityTextAlign = TextAnchor.MiddleCenter;
            if (item.ArcadeFont)
            {
                // Let the big font size be applied at run-time
                creditsLabel.userData = item.FontSize;
                // Apply the font
                creditsLabel.AddToClassList("credits-label");
            }
            else
            {
                // Proportional-font items get half again the multiplier of arcade items with the
                // same FontSize.
                creditsLabel.userData = item.FontSize * 1.5f;
                // Apply the non-arcade font style
                creditsLabel.AddToClassList("credits-label-proportional");
            }

            // Labels are added in item order, so an item's position in its list sets its vertical
            // order on the page.
            creditsContainer.Add(creditsLabel);
            creditsLabels.Add(creditsLabel);
        }

        // Reset last, so the new page's fade-in starts from zero on the next Update.
        pageTime = 0.0f;
    }

    List<CreditsPage> creditsPages;

    /// <summary>
    /// Replaces any earlier list each time it runs. The order of the Add calls is the order pages
    /// are shown in. Items with empty text still add a label, sized by their multiplier like any
    /// other. The final page holds one empty label and is shown for the default timing before the
    /// list wraps back to the title page.
    /// </summary>
    void BuildCreditsPages()
    {
        // The version text is read from Application.version when this list is built, not when the
        // page is shown.
        creditsPages = new List<CreditsPage>();

        // Title
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("Pac-Zania", 4.0f, Color.yellow, true),
                new CreditsItem("version " + Application.version, 0.5f, arcadeFont:false),
            }
        });

        // Developer
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("Developed by", 1.3f, arcadeFont: true),
                new CreditsItem("Jordan Vale", 1.5f, new Color(0.9f, 0.9f, 1.0f), arcadeFont:false),
            }
        });

        // Inspiration
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("Based on the classic",  1.3f, arcadeFont: true),
                new CreditsItem("1987 arcade game",  1.3f, arcadeFont: true),
                new CreditsItem("Pac-Mania", 2.0f, Color.yellow, arcadeFont: true),
                new CreditsItem("by Bandai Namco", 1.5f, new Color(0.9f, 0.9f, 1.0f), false),
            },
        });


        // Music
        // Title
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("Music", 1.3f, arcadeFont: true),

                new CreditsItem("Title screen", 1.0f, Color.yellow),
                new CreditsItem("'I Love My 8-bit Game Console'", 1.0f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("by Marek Lindholm", 1.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("via Pixabay", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("", 0.5f, Color.yellow),
                new CreditsItem("For full attributions, see jordanvale.example/games/pac-zania.html", 0.4f, Color.yellow),
            }
        });

        // In-game 1a
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("Music", 1.3f, arcadeFont: true),

                new CreditsItem("In-Game", 1.0f, Color.yellow),
                new CreditsItem("'Block Town'", 1.0f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("'Sandbox Land'", 1.0f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("'Jungly Steps'", 1.0f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Remixed by RetroTuneSmith", 1.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("https://retrotunesmith.example/", 0.8f),

                new CreditsItem("", 0.5f, Color.yellow),
                new CreditsItem("For full attributions, see jordanvale.example/games/pac-zania.html", 0.4f, Color.yellow),
            }
        });

        // In-game 1b
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("Music", 1.3f, arcadeFont: true),

                new CreditsItem("In-Game", 1.0f, Color.yellow),
                new CreditsItem("'PacMan's Park'", 1.0f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Remixed by ChipWaveK", 1.5f, new Color(0.9f, 0.9f, 1.0f)),
                
                new CreditsItem("", 0.5f, Color.yellow),
                new CreditsItem("For full attributions, see jordanvale.example/games/pac-zania.html", 0.4f, Color.yellow),
            }
        });


        // In-game 2a
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("Music", 1.3f, arcadeFont: true),

                new CreditsItem("In-Game", 1.0f, Color.yellow),
                new CreditsItem("Candyland: 'Retro Game Arcade'", 1.0f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("by Oleg Varga", 1.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("via Pixabay", 0.5f, new Color(0.9f, 0.9f, 1.0f)),

                new CreditsItem("", 0.5f, Color.yellow),
                new CreditsItem("SpaceBase: 'Spaceship'", 1.0f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("by Dmytro Halen", 1.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("via Pixabay", 0.5f, new Color(0.9f, 0.9f, 1.0f)),

                new CreditsItem("", 0.5f, Color.yellow),
                new CreditsItem("For full attributions, see jordanvale.example/games/pac-zania.html", 0.4f, Color.yellow),
            }
        });

        // In-game 2b
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("Music", 1.3f, arcadeFont: true),

                new CreditsItem("In-Game", 1.0f, Color.yellow),
                new CreditsItem("Ice Fortress: 'The Waves'", 1.0f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("by lumo731", 1.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("via Pixabay", 0.5f, new Color(0.9f, 0.9f, 1.0f)),

                new CreditsItem("", 0.5f, Color.yellow),
                new CreditsItem("Haunted Library: '8-bit Halloween Story'", 1.0f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("by Oleg Varga", 1.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("via Pixabay", 0.5f, new Color(0.9f, 0.9f, 1.0f)),

                new CreditsItem("", 0.5f, Color.yellow),
                new CreditsItem("For full attributions, see jordanvale.example/games/pac-zania.html", 0.4f, Color.yellow),
            }
        });

        // Intermission
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("Music", 1.3f, arcadeFont: true),

                new CreditsItem("Intermissions", 1.0f, Color.yellow),
                new CreditsItem("Remixed by RetroTuneSmith", 1.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("https://retrotunesmith.example/", 0.8f),

                new CreditsItem("", 0.2f),

                new CreditsItem("Additional Intermissions", 1.0f, Color.yellow),
                new CreditsItem("by Jordan Vale", 1.5f, new Color(0.9f, 0.9f, 1.0f)),

                new CreditsItem("", 0.5f, Color.yellow),
                new CreditsItem("For full attributions, see jordanvale.example/games/pac-zania.html", 0.4f, Color.yellow),
            }
        });

        // Models
        // Heading
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("3D Models", 1.3f, arcadeFont: true),

                new CreditsItem("by Jordan Vale", 1.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("except for the following...", 1.0f),
            },
        });

        // 3D Models 1
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("3D Models", 1.3f, arcadeFont: true),

                new CreditsItem("Cherry by Poly by Google", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Apple by morgan", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Diamond by Tessellon", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Bananas by MeshRover", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Candy by morgan", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),

                new CreditsItem("", 0.5f, Color.yellow),
                new CreditsItem("For full attributions, see jordanvale.example/games/pac-zania.html", 0.4f, Color.yellow),
           },
        });

        // 3D Models 2
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("3D Models", 1.3f, arcadeFont: true),

                new CreditsItem("Key by Tessellon", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Bell by Poly by Google", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Coffee Mug by Poly by Google", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Spaceship by Nora Ashby", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),

                new CreditsItem("", 0.5f, Color.yellow),
                new CreditsItem("For full attributions, see jordanvale.example/games/pac-zania.html", 0.4f, Color.yellow),
           },
        });

        // 3D Models 3
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("3D Models", 1.3f, arcadeFont: true),

                new CreditsItem("Iceberg by Poly by Google", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Iceberg 2 by T. Grant Ellis", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Crystal by VertexLab3D", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Iceberg by Poly by Google", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),

                new CreditsItem("", 0.5f, Color.yellow),
                new CreditsItem("For full attributions, see jordanvale.example/games/pac-zania.html", 0.4f, Color.yellow),
           },
        });

        // 3D Models 4
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("3D Models", 1.3f, arcadeFont: true),

                new CreditsItem("Books by Rafael Ortiz", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Lantern by Elke Brandt", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Antenna by Tessellon", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),
                new CreditsItem("Scaffolding by DUSTY - BADGER", 1.0f, Color.yellow),
                new CreditsItem("via Poly Pizza", 0.5f, new Color(0.9f, 0.9f, 1.0f)),

                new CreditsItem("", 0.5f, Color.yellow),
                new CreditsItem("For full attributions, see jordanvale.example/games/pac-zania.html", 0.4f, Color.yellow),
           },
        });


        // Sound
        // Heading
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("Sound Effects", 1.3f, arcadeFont: true),

                new CreditsItem("'Fruit' sound by Sonaria", 1.0f, Color.yellow),
                new CreditsItem("via Pixabay", 1.0f, new Color(0.9f, 0.9f, 1.0f)),

                new CreditsItem("", 0.5f, Color.yellow),
                new CreditsItem("For full attributions, see jordanvale.example/games/pac-zania.html", 0.4f, Color.yellow),
            },
        });


        // One more thing
        creditsPages.Add(new CreditsPage()
        {
            PageTime = 5,
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("For more games and applications"),
                new CreditsItem("visit my website:"),
                new CreditsItem("jordanvale.example", 1.5f, new Color(0.9f, 0.9f, 1.0f)),
            },
        });

        // One more thing
        creditsPages.Add(new CreditsPage()
        {
            PageTime = 5,
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("Follow me on Bluesky"),
                new CreditsItem("@jordanvale.example", 1.5f, new Color(0.9f, 0.9f, 1.0f)),
            },
        });

        // One more thing
        creditsPages.Add(new CreditsPage()
        {
            PageTime = 5,
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("You can also hear me on"),
                new CreditsItem("The 90s Network", 1.3f, arcadeFont: true),
                new CreditsItem("every weekend"),

                new CreditsItem("", 0.2f),

                new CreditsItem("For more information visit"),
                new CreditsItem("www.90snetwork.com", 1.5f, new Color(0.9f, 0.9f, 1.0f)),
            },
        });


        // Dedication
        creditsPages.Add(new CreditsPage()
        {
            PageTime = 8,
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("This game is dedicated to Mira:", 1.2f, Color.yellow),
                new CreditsItem("Still putting up with me"),
                new CreditsItem("after all these years"),

                new CreditsItem("", 0.2f),

                new CreditsItem("And to Owen:", 1.2f, Color.yellow),
                new CreditsItem("Going from strength to strength,"),
                new CreditsItem("so proud of you as always"),
            },
        });

        // Copyright
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("Copyright © Jordan Vale 2025", 1.2f, Color.yellow),
            },
        });

        // Exit blank page
        creditsPages.Add(new CreditsPage()
        {
            CreditsItems = new List<CreditsItem>()
            {
                new CreditsItem("", 1.0f),
            },
        });
    }


    /// <summary>
    /// One screen of credits: a hold time plus the lines shown together.
    /// </summary>
    private class CreditsPage
    {
        /// <summary>
        /// Hold time in seconds at full opacity, excluding both fades. Pages that don't set it hold
        /// for 3 s.
        /// </summary>
        internal float PageTime { get; set; } = 3.0f;
        /// <summary>
        /// Each item becomes one label, in list order.
        /// </summary>
        internal List<CreditsItem> CreditsItems { get; set; } = new List<CreditsItem>();
    }

    /// <summary>
    /// One line of credits text with its size multiplier, optional colour and font choice.
    /// </summary>
    private class CreditsItem
    {
        internal string Text { get; set; }
        /// <summary>
        /// A multiplier on the screen-scaled base size in Update, not an absolute size. It is
        /// multiplied by 1.5 when ArcadeFont is false.
        /// </summary>
        internal float FontSize { get; set; } = 1.0f;
        /// <summary>
        /// Picks the USS class "credits-label" when true and "credits-label-proportional" when
        /// false.
        /// </summary>
        internal bool ArcadeFont { get; set; }
        /// <summary>
        /// Null means no inline colour is set on the label.
        /// </summary>
        internal Color? Color { get; set; }

        /// <summary>
        /// With only text given, an item gets multiplier 1, no inline colour and the proportional
        /// font.
        /// </summary>
        internal CreditsItem(string text, float fontSize = 1.0f, Color? color = null, bool arcadeFont = false)
        {
            this.Text = text;
            this.ArcadeFont = arcadeFont;
            this.FontSize = fontSize;
            this.Color = color;
        }
    }


}
