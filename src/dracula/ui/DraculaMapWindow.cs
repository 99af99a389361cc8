/*
 * Builds the level map screen from its scene children. Each PlayLevelButtonN is styled by progress
 * as current, passed or locked. A bonus panel shows items unlocked past set levels, and a header
 * text reports passed and total levels. onCreated wires click and hover delegates that share the
 * myIsPlayButtonPressed flag, so after the first level or Play press every button is locked and
 * later presses are ignored or have their action emptied. Two popups live in static fields, built
 * once, reused by every map window and hidden on scroll, tutorial start and destroy. Layout
 * methods place the logo, bonus panel and bottom panel from the camera aspect, and each
 * screen-size change runs them again and re-centres the map on the level to play.
 */
using System;
using A;
using Events;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.based.ui;
using ni.game.logic;
using ni.ui;
using ni.utils.math;
using ni.utils.str;
using ni.camera;
using ni.game.based.text;
using ni.utils.calc;
using UnityEngine;
using Object = UnityEngine.Object;

namespace dracula.ui
{
    public class DraculaMapWindow : MapWindow
    {
        /// <summary>
        /// Cleared while the tutorial variable is above zero and set again when it drops to zero or
        /// below; bonus-button hovers show their popup only while it is true.
        /// </summary>
        private bool myIsBonusButtonInfoPopupShowEnabled = true;
        
        
        /// <summary>
        /// Localisation key of the header text; the localized string is used as a format with {0}
        /// the passed count and {1} the total level count.
        /// </summary>
        private static readonly Str PASSED_LEVELS = Str.create("%passed_levels%");
        
        /// <summary>
        /// Mesh names shown on BonusButton0 to BonusButton7 once initBonusButton unlocks each;
        /// youthPotionIcon replaces the last one when the first unpassed level is exactly 50.
        /// </summary>
        private static readonly Str bonusButton0Icon = Str.create("ointmenticolarge");
        private static readonly Str bonusButton1Icon = Str.create("impermeabilitypowdericolarge");
        private static readonly Str bonusButton2Icon = Str.create("glaciershardicolarge");
        private static readonly Str bonusButton3Icon = Str.create("sprigofmountainashicolarge");
        private static readonly Str bonusButton4Icon = Str.create("algaicolarge");
        private static readonly Str bonusButton5Icon = Str.create("moonwellwatericolarge");
        private static readonly Str bonusButton6Icon = Str.create("ashmillenniumicolarge");
        private static readonly Str bonusButton7Icon = Str.create("bloodoftheimmortalicolarge");
        private static readonly Str youthPotionIcon = Str.create("youthpotionicolarge");

        
        /// <summary>
        /// Bonus panel holding BonusBack0 to BonusBack6, BonusButton0 to BonusButton7 and the
        /// ResourceCount text that are looked up below.
        /// </summary>
        private MeshAnimatorObject myBonusBack7;
        /// <summary>
        /// Bottom panel whose middle part setBottomPanelPositionAndSize stretches to the screen
        /// width.
        /// </summary>
        private Multiline myButtonsBack0;
        private TextObjectTMP myInfoText;

        private float myAvailableBackOffsetX;
        private float myAvailableBackOffsetY;
        
        /// <summary>
        /// Static so one popup serves every map window: it is built only while the field is null
        /// and is registered with GameContext, so it outlives the window that made it, which is why
        /// the destroy handler hides it.
        /// </summary>
        private static MapInfoPopup myMapInfoPopup;
        /// <summary>
        /// Shared the same way as myMapInfoPopup; bonus-button hovers show it below the hovered
        /// button.
        /// </summary>
        public static BonusButtonInfoPopup myBonusButtonInfoPopup;
        protected override void onCreated()
        {
            // Looked up before base.onCreated runs; setLogoPosition below reads myLogo and does
            // nothing while it is null.
            myLogo = getChildByName<MeshAnimatorObject>("Logo");
            
            
            base.onCreated();

            MeshAnimatorObject back = getChildByName<MeshAnimatorObject>("BackMap");
            if(back != null){
                setLayerScrollable(back, 25.6f, 14f);
            }
            
            myBonusBack7 = getChildByName<MeshAnimatorObject>("BonusBack7");
            myButtonsBack0 = getChildByName<Multiline>("ButtonsBack0");

            myInfoText = getChildByName<TextObjectTMP>("InfoText");
            // Both layout calls need the fields fetched just above; onChangeScreenSize repeats
            // them on every resize.
            setBonusPanelPosition();
            setBottomPanelPositionAndSize();
            
            
            
            if(myMapInfoPopup == null){

                myMapInfoPopup = createObject<MapInfoPopup>();
                myMapInfoPopup.initialize(PopupResources.getTooltipLayer(), PopupResources.getTooltipOrder(), 0.25f);
                GameContext.addObject(myMapInfoPopup);
            }
            // Hidden on every window creation, since a popup left over from a previous map window
            // may still be showing.
            myMapInfoPopup.hidePopup(true);
            
            if(myBonusButtonInfoPopup == null){

                myBonusButtonInfoPopup = createObject<BonusButtonInfoPopup>();
                myBonusButtonInfoPopup.initialize(PopupResources.getTooltipLayer(), PopupResources.getTooltipOrder(), 0.25f);
                GameContext.addObject(myBonusButtonInfoPopup);
            }
            myBonusButtonInfoPopup.hidePopup(true);

            
            
            
            
            

            // Reset for each new window; the click, hover and Play delegates below all read and
            // set this one flag.
            myIsPlayButtonPressed = false;
            initBack();

            string text = GameContext.localization.getString(PASSED_LEVELS);

            string count;
            if (!GameRules.isLocConstructionEnabled()) //in case of disabled loc construction, passed number settings will be only in english
            {
                count = LogicHelper.getPassedLevelsCount().ToString();
            }
            else
            {
                // With loc construction on, the passed count is formatted with the localized digit
                // grouping symbol instead of plain ToString.
                count = StringUtils.formatNumber(LogicHelper.getPassedLevelsCount(), GameContext.localization.getString(DraculaStrings.str_digitGroupingSymbolKey));
            }

            // Extra mode switches the total to the extra-mode level count; 12 passed of 50 fills
            // the format with "12" and "50".
            text = string.Format(text, count, (LogicHelper.isExtraMode() ? GameRules.getTotalLevelsInExtraMode() : GameRules.getTotalLevelsInGame()).ToString());
            myInfoText.setTextAsIs(text);

            // Kept in a field because initBonusButton compares it with each bonus's unlock level.
            myFirstNotPassedLevel = LogicHelper.getFirstNotPassedLevel();
            int levelToPlay = LogicHelper.getLevelToPlay();
            
            
            
            
            
            // Every NIButtonMesh in the hierarchy is scanned, and only those named PlayLevelButton
            // plus a number are treated as level buttons.
            NIButtonMesh[] buttons = GetComponentsInChildren<NIButtonMesh>();

            for (int i = 0; i < buttons.Length; i++)
            {
                NIButtonMesh button = buttons [i];

                if (button.name.StartsWith("PlayLevelButton"))
                {
                    button.setBlockRepeatedClick(true);
                    // "PlayLevelButton" is 15 characters long, so the remainder is the level
                    // number: "PlayLevelButton12" gives "12" and then 12.
                    string levelNumStr = button.name.Substring(15);
                    int levelNum = 0;
                    NIMathUtils.TryParse(levelNumStr, out levelNum);

                    // Buttons whose name yields no positive number get none of the styling or
                    // delegates.
                    if (levelNum > 0){

                        // Cases are checked in order. The level to play gets the current-level
                        // mesh and its stars, and its number text is hidden. Any other level up to
                        // myFirstNotPassedLevel, or every level in debug mode with hidden levels
                        // visible, keeps its mesh and shows stars. The rest are locked, disabled
                        // and starless. With levelToPlay and first unpassed both 7, button 7 is
                        // current, 3 is passed and 9 is locked.
                        if (levelNum == levelToPlay) //текущий уровень
                        {
                            button.setMesh(Str.create("mapico2"));
                            setStars(button, levelNum);
                            hideLevelNumText(levelNum);
                        } else if (levelNum <= myFirstNotPassedLevel || GameRules.isDebugMode() && GameRules.isHiddenLevelsVisible()) //Пройденные уровни
                        {
                            setStars(button, levelNum);
                        }
                        else //overs
                        {
                            button.setMesh(Str.create("mapico1"));
                            button.setEnabled(false);
                            hideStars(button);
                            hideLevelNumText(levelNum);
                        }
                        
                        // The first press on any level button sets the shared flag and locks all
                        // buttons; a press that still arrives afterwards has its BUTTON_ACTION
                        // emptied instead.
                        button.addListener(delegate(NIButtonBaseMesh btn)
                        {
                            if(myIsPlayButtonPressed){

                                btn.BUTTON_ACTION = "";
                            }
                            else
                            {
                                myIsPlayButtonPressed = true;
                                
                                lockAllButtons();
                            }
                           
                        });
                        
                        
                        // levelNum is declared inside the loop body, so each delegate keeps its
                        // own button's number. The popup is hidden before its texts change and is
                        // then placed at the button with z lowered by 0.5; once a level is
                        // pressed, hovering only hides it.
                        button.addOnHoverEnterDelegate(delegate
                        {
                            if (!myIsPlayButtonPressed)
                            {
                                myMapInfoPopup.hidePopup(true);
                                myMapInfoPopup.setTexts(levelNum);
                                Vector3 pos = button.transform.position;
                                myMapInfoPopup.showPopup(new Vector3(pos.x, pos.y, pos.z - 0.5f));
                            }
                            else
                            {
                                myMapInfoPopup.hidePopup(true);
                            }
                        });

                        button.addOnHoverLeaveDelegate(
                            delegate { myMapInfoPopup.hidePopup(); });
                    } 
                }
            }

            // Past level 50 the whole bonus panel is hidden, and at exactly 50 only BonusButton7
            // remains, as the youth potion with an x3 count. Below 50, each of the eight buttons
            // unlocks once myFirstNotPassedLevel passes its level. At 30, buttons 0 (25) and 1
            // (29) show icons and button 2 (37) stays a placeholder.
            if (myFirstNotPassedLevel > 50)
            {
                myBonusBack7.setActive(false);
            }
            else if (myFirstNotPassedLevel == 50)
            {
                myBonusBack7.getChildByName<MeshAnimatorObject>("BonusBack6").setActive(false);
                myBonusBack7.getChildByName<MeshAnimatorObject>("BonusBack5").setActive(false);
                myBonusBack7.getChildByName<MeshAnimatorObject>("BonusBack4").setActive(false);
                myBonusBack7.getChildByName<MeshAnimatorObject>("BonusBack3").setActive(false);
                myBonusBack7.getChildByName<MeshAnimatorObject>("BonusBack2").setActive(false);
                myBonusBack7.getChildByName<MeshAnimatorObject>("BonusBack1").setActive(false);
                myBonusBack7.getChildByName<MeshAnimatorObject>("BonusBack0").setActive(false);
                
                // With myFirstNotPassedLevel at 50 the threshold 49 is always passed, so this
                // button always gets its icon and popup.
                initBonusButton("BonusButton7", youthPotionIcon, "%youthpotion%", 49);
                myBonusBack7.getChildByName<TextObjectTMP>("ResourceCount").setText("x3");
            }
            else
            {
                myBonusBack7.getChildByName<TextObjectTMP>("ResourceCount").setActive(false);
                initBonusButton("BonusButton0", bonusButton0Icon, "%ointment%", 25);
                initBonusButton("BonusButton1", bonusButton1Icon, "%impermeabilitypowder%", 29);
                initBonusButton("BonusButton2", bonusButton2Icon, "%glaciershard%", 37);
                initBonusButton("BonusButton3", bonusButton3Icon, "%sprigofmountainash%", 39);
                initBonusButton("BonusButton4", bonusButton4Icon, "%alga%", 43);
                initBonusButton("BonusButton5", bonusButton5Icon, "%moonwellwater%", 45);
                initBonusButton("BonusButton6", bonusButton6Icon, "%ashmillennium%", 46);
                initBonusButton("BonusButton7", bonusButton7Icon, "%bloodoftheimmortal%", 48);
            }
            
            

            // Starts the first unpassed standard level, capped at 50: 12 plays "12" and 51 plays
            // "50". It shares the pressed flag, so it fires only once and blocks level buttons
            // too.
            NIButtonMesh playButton = getChildByName<NIButtonMesh>("PlayButton");
            if (playButton != null)
            {
                playButton.addListener(delegate(NIButtonBaseMesh button)
                {
                    if (!myIsPlayButtonPressed)
                    {
                        myIsPlayButtonPressed = true;

                        lockAllButtons();
                        
                        int number = LogicHelper.getFirstNotPassedStandardLevel();
                        if (number > 50)
                        {
                            (GameContext.getBoot() as DraculaBootManager).playLevel("50");
                            return;
                        }
                        (GameContext.getBoot() as DraculaBootManager).playLevel(number + "");
                    }
                    
                });
            }

            
            //Отключение кнопок уровней сверх общего количества уровней игры
            int hasToBeClosedLevel = GameRules.getTotalLevelsInGame() + 1;
            // Skipped in debug mode; otherwise hides PlayLevelButtonN from total+1 upward and
            // stops at the first missing name, so with 50 total levels buttons 51, 52 and on are
            // hidden until a number has no button.
            while (!GameRules.isDebugMode())
            {
                NIButtonMesh btn = getChildByName<NIButtonMesh>("PlayLevelButton" + hasToBeClosedLevel);
                if(btn == null ) break;
                else
                {
                    btn.setActive(false);
                    hasToBeClosedLevel++;
                }
            }


            // While the tutorial variable is above zero both popups are hidden and bonus popups
            // are blocked; the level popup is only hidden at that moment, not blocked.
            CalcVarBase tutorialVar = GameContext.variables.getVariable(SystemStrings.str_IsTutorialActive);
            ulong tutorialVarListenerId = tutorialVar.addValueListener(delegate (CalcVarBase calcVar, float oldValue, float newValue) 
            {
                if(newValue > 0){
                    myMapInfoPopup.hidePopup(true);
                    myBonusButtonInfoPopup.hidePopup(true);
                    myIsBonusButtonInfoPopupShowEnabled = false;
                }else{
                    myIsBonusButtonInfoPopupShowEnabled = true;
                }
            });
            // The listener id is removed on destroy so the variable stops calling into this
            // window; the static popups are hidden because they outlive it.
            addDestroyHandler(delegate
            {
                myMapInfoPopup.hidePopup(true);
                myBonusButtonInfoPopup.hidePopup(true);
                tutorialVar.removeValueListener(tutorialVarListenerId);
            });


           
            // The map sound plays on entry unless the last recorded map enter action was
            // GOTO_MAP_FROM_LOBBY.
            if (GameContext.settings.getString("LAST_MAP_ENTER_ACTION") != "GOTO_MAP_FROM_LOBBY")
            {
                GameContext.sound.play("map_play", false, 8, false);
            }
        }

        /// <summary>
        /// A button counts as unlocked when myFirstNotPassedLevel is above showAfterLevel, or in
        /// debug mode. Unlocked, it gets its icon and a hover popup with buttonText placed 1.8
        /// below it; otherwise it shows the defiicons mesh with no popup. Every bonus button,
        /// locked or not, locks map scrolling while hovered.
        /// </summary>
        private void initBonusButton(string buttonName, Str iconName, string buttonText, int showAfterLevel)
        {
            NIButtonMesh bonusButton = myBonusBack7.getChildByName<NIButtonMesh>(buttonName);

            if (myFirstNotPassedLevel > showAfterLevel || GameRules.isDebugMode())
            {
                bonusButton.setMesh(iconName);
                bonusButton.addOnHoverEnterDelegate(delegate
                {
                    if (myIsBonusButtonInfoPopupShowEnabled)
                    {
                        myBonusButtonInfoPopup.hidePopup(true);
                        myBonusButtonInfoPopup.setTexts(buttonText);
                        Vector3 pos = bonusButton.transform.position;
                        myBonusButtonInfoPopup.showPopup(new Vector3(pos.x, pos.y - 1.8f, pos.z));
                    }
                });

                bonusButton.addOnHoverLeaveDelegate(delegate { myBonusButtonInfoPopup.hidePopup(); });
            }
            else
            {
                bonusButton.setMesh(Str.create("defiicons"));
            }

            bonusButton.addOnHoverEnterDelegate(delegate { setScrollLocked(true); });
            bonusButton.addOnHoverLeaveDelegate(delegate { setScrollLocked(false); });
        }

        



        /// <summary>
        /// Reads this profile's star count under &lt;profile&gt;_STARS_LEVEL_&lt;n&gt; and uses it
        /// directly as the starsIcon frame, so 2 stars shows frame 2.
        /// </summary>
        protected override void setStars(NIButtonBaseMesh button, int levelNum)
        {
            int stars = GameContext.settings.getInt(GameContext.getProfileKey() + "_STARS_LEVEL_" + levelNum);

            MeshAnimatorObject starsIcon = button.getChildByName<MeshAnimatorObject>("starsIcon");
            starsIcon.setFrame(stars);
        }

        private void hideStars(NIButtonBaseMesh button)
        {
            MeshAnimatorObject starsIcon = button.getChildByName<MeshAnimatorObject>("starsIcon");
            starsIcon.setActive(false);
        }

        /// <summary>
        /// The number text is a separate child named PlayLevelText&lt;n&gt;, not part of the
        /// button.
        /// </summary>
        private void hideLevelNumText(int levelNum)
        {
            TextObjectTMP text = getChildByName<TextObjectTMP>("PlayLevelText" + levelNum);
            text.setActive(false);
        }

        /// <summary>
        /// Disables every button in the hierarchy and drops hover-enter delegates so no new popup
        /// opens; hover-leave delegates stay, so open popups can still hide.
        /// </summary>
        protected override void lockAllButtons()
        {
            NIButtonMesh[] buttons = GetComponentsInChildren<NIButtonMesh>();

            foreach (NIButtonMesh button in buttons)
            {
                button.setEnabled(false);
                button.clearOnHoverEnterDelegate();
            }
        }
        
        private void setBonusPanelPosition()
        {
            if (myBonusBack7 != null)
            {
                // The offset from the right edge moves linearly from 1.07 at a 4:3 aspect to 1.98
                // at 16:9 and is clamped to that range; an aspect halfway between gives 1.525, and
                // wider screens stay at 1.98.
                float offset = Mathf.Clamp(1.07f + 0.91f * (CameraUtils.getAspect() - CameraUtils.ASPECT_4_BY_3) / (CameraUtils.ASPECT_16_BY_9 - CameraUtils.ASPECT_4_BY_3), 1.07f, 1.98f);

                myBonusBack7.transform.position =
                    PositionHelper.setX(myBonusBack7.transform.position, CameraUtils.getMaxX() - offset);
            }
        }
        
        protected override void setLogoPosition()
        {
            if (myLogo != null)
            {
                // Same interpolation as the bonus panel, from 2.58 at 4:3 to 3.88 at 16:9,
                // measured from the left edge.
                float offset = Mathf.Clamp(2.58f + 1.3f * (CameraUtils.getAspect() - CameraUtils.ASPECT_4_BY_3) / (CameraUtils.ASPECT_16_BY_9 - CameraUtils.ASPECT_4_BY_3), 2.58f, 3.88f);

                myLogo.transform.position = PositionHelper.setX(myLogo.transform.position, CameraUtils.getMinX() + offset);
                
            }
        }
        
        private void setBottomPanelPositionAndSize()
        {
            if (myButtonsBack0 != null)
            {
                // Middle part width from the 16:9 right edge: with getMaxX16x9 at 8, (8 − 1.68 −
                // 3.92) × 2 + 1.92 gives 6.72.
                float partWidth = (CameraUtils.getMaxX16x9() - 1.68f - 3.92f) * 2 + 1.92f;
                
                myButtonsBack0.setPartWidth(2, partWidth);
                myButtonsBack0.applyModifications();
                // An x of minus half the width centres the panel on zero when its origin is its
                // left edge; the info text then goes to half the width in local space.
                myButtonsBack0.transform.position = PositionHelper.setX(myButtonsBack0.transform.position, -myButtonsBack0.getWindowWidth()  / 2);
            }
            if (myInfoText != null)
            {
                myInfoText.transform.localPosition = PositionHelper.setX(myInfoText.transform.localPosition, myButtonsBack0.getWindowWidth() / 2);
            }
        }



        /// <summary>
        /// Re-runs the layout and re-centres the map on the level to play, so any scrolling done
        /// before the resize is reset.
        /// </summary>
        protected override void onChangeScreenSize(ScreenSizeEvent evt)
        {
            base.onChangeScreenSize(evt);
            
            setBonusPanelPosition();
            setBottomPanelPositionAndSize();
            initBack();
        }

        protected override void onUpdateEvent()
        {
            base.onUpdateEvent();

            // The level popup is placed at a button's world position when shown, so it is hidden
            // once the map scrolls rather than left behind.
            if(isScrollableLayerWasMoved() && myMapInfoPopup.isActive()){
                myMapInfoPopup.hidePopup(true);
            }
        }

        /// <summary>
        /// Centres the scrollable layer on the level-to-play button by moving it to the negated
        /// local position: a button at (4, −2) gives (−4, 2). Without such a button the layer goes
        /// to (0, 0).
        /// </summary>
        private void initBack()
        {
            int levelToPlay = LogicHelper.getLevelToPlay();
            NIButtonMesh button = getChildByName<NIButtonMesh>("PlayLevelButton" + levelToPlay);

            if (button != null)
            {
                setScrollableLayerPosition(-button.transform.localPosition.x, -button.transform.localPosition.y);
            }
            else
            {
                setScrollableLayerPosition(0, 0);
            }
        }
        
    }
}
