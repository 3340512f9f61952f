/*
 * Runs one match-three board. It lays out FieldCell objects in staggered columns, fills them with
 * pooled GemElement objects, and lets the player drag a chain through neighbouring gems of one
 * colour. Touch events from each gem feed StartTouching, TouchGem and UnTouchGem, which keep the
 * chain in linkedGems and mark which gems can be reached next. Releasing a chain of three or more
 * starts DestroyLinkedGems, which scores and removes the chain, sets off queued super gems, may
 * place a new super gem, lets gems fall, refills, rebuilds a deadlocked board and ends the turn,
 * offering extra moves when none remain. Init must run before any gem is touched, and Clear or
 * EndGame tear the board down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;
using UI;
using UI.Tooltip;
using UnityEngine;
using Sound;
using Server;
using DG.Tweening;
using Tutorial;
using Core;
using Data.Localization;

namespace Game.Match3
{
    /// <summary>
    /// Unity component that owns the board. Its coroutines run on Unity's main loop, so
    /// StopAllCoroutines in EndGame halts any destroy, drop or refill sequence still in progress.
    /// </summary>
    public class MainField : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Seconds waited after each destroyed chain gem, each queued super gem and each forced
        /// bottom-row removal, so removals play one after another.
        /// </summary>
        private const float DESTROY_GEM_TIME = 0.1f;
        /// <summary>
        /// Length of each gem's appear animation. It is also waited once after a refill and after
        /// placing a super gem.
        /// </summary>
        private const float CREATE_GEM_TIME = 0.2f;
        /// <summary>
        /// Used both as the fall tween length and as the single wait in DropDownGems, so the wait
        /// lasts as long as each fall tween.
        /// </summary>
        private const float DROP_DOWN_GEM_TIME = 0.3f;
        /// <summary>
        /// Animation time passed to GemElement.Touch when a gem joins the chain or is returned to.
        /// </summary>
        private const float TOUCH_GEM_TIME = 0.1f;
        /// <summary>
        /// Animation time passed to GemElement.UnTouch for the gem left behind and on release.
        /// </summary>
        private const float UNTOUCH_GEM_TIME = 0.1f;

        #endregion

        #region Fields

        /// <summary>
        /// Prefab instanced once per grid position in PrepareBackgroundCells. Its Size also sets
        /// the spacing between cells.
        /// </summary>
        [SerializeField] private FieldCell fieldCellprefab;
        /// <summary>
        /// Prefab cloned by GetFreeGem only when the pool holds no free gem.
        /// </summary>
        [SerializeField] private GemElement gemElementprefab;
        /// <summary>
        /// x is the number of columns and y the number of rows. The code casts both to int, so
        /// fractions are cut off. The default gives 7 columns of 8 rows, 56 cells.
        /// </summary>
        [SerializeField] private Vector2 fieldSize = new Vector2(7, 8);
        /// <summary>
        /// Parent of every cell; gems are in turn parented to their cells.
        /// </summary>
        [SerializeField] private Transform backgroundTransform;
        
        #endregion

        #region Properties

        private MatchGameMode mode;

        // Dictionary <Vector2> - cell position (Column/Row), <FieldCell>  - game cell
        private Dictionary<Vector2, FieldCell> cells;

        // touched gem
        private TouchFieldMode touchMode;
        /// <summary>
        /// Last gem of the chain being dragged, or null outside a drag. TouchGem does nothing while
        /// it is null.
        /// </summary>
        private GemElement currentGem;
        
        // list of touched gems
        private List<GemElement> linkedGems;

        // current girl data
        private GirlStaticData girl;

        // how many gems are destroyed in current turn
        private int destroyedGemsCount;
        
        // Gems spawn pool
        private List<GemElement> gemsPool;

        // Super Gems
        private List<GemElement> needToDestroyGems;

        // which power Ups were spawned on the field
        private PowerUpType powerUpsOnField;

        // list of power ups
        private Dictionary<PowerUpType, PowerUp> powerUps;

        // is Compliment active
        private bool isComplimentActiveDestroy;

        /// <summary>
        /// Colour the chain currently extends with. It changes when the chain reaches a gem of
        /// another colour, for example a GemColor.All gem.
        /// </summary>
        private GemColor currentGemColor;
        /// <summary>
        /// Colour the chain had before the last colour change. DestroyLinkedGems uses it as the
        /// super gem colour when the chain ends on a GemColor.All gem.
        /// </summary>
        private GemColor previosGemColor;

        /// <summary>
        /// Visited flags indexed [column, row]. They are rebuilt at the start of each scan in
        /// CheckDeadLocks and FindGemToHighlight and filled in by the recursive CheckCell, so a
        /// cell joins at most one group per scan.
        /// </summary>
        private bool[,] checkedCells;
        
        #endregion

        #region Base methods

        /// <summary>
        /// Sets up a fresh board for the selected girl. cells must exist before
        /// PrepareBackgroundCells because that step adds every new cell to it. powerUps is read
        /// first because that step also calls TrySpawnCompliment and PrepareRainbowGemLocation,
        /// which look it up. PrepareGems runs as a coroutine, so gems keep appearing over several
        /// frames after Init returns.
        /// </summary>
        public void Init(MatchGameMode mode)
        {
            // The girl's favourite and unfavourite gem types and her gem upgrades feed scoring and
            // the choice of tutorial.
            girl = Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl;
            this.mode = mode;

            cells = new Dictionary<Vector2, FieldCell>();
            linkedGems = new List<GemElement>();

            powerUpsOnField = PowerUpType.None;
            powerUps = Singleton<MainInterface>.Instance.PlayerData.Match3Data.PowerUps;

            PrepareBackgroundCells();
            StartCoroutine(PrepareGems());
            Singleton<MainInterface>.Instance.PlayerData.Match3Data.Interactable = true;

            gemsPool = new List<GemElement>();

            // Removing the handler before adding it keeps a single subscription when Init runs
            // again for a later board, so the tutorial stage is handled once.
            Singleton<TutorialManager>.Instance.OnTutorialStageStarted -= OnTutorialStageStarted;
            Singleton<TutorialManager>.Instance.OnTutorialStageStarted += OnTutorialStageStarted;

            needToDestroyGems = new List<GemElement>();
            isComplimentActiveDestroy = false;

            currentGemColor = GemColor.None;
            previosGemColor = GemColor.None;
        }

        /// <summary>
        /// Tears down the current board. Each gem loses its touch and release handlers and is
        /// destroyed, then each cell object is destroyed and the collections start empty.
        /// PrepareBackgroundCells can only run again after this, because it adds keys to cells and
        /// a repeated key would throw.
        /// </summary>
        public void Clear()
        {
            foreach (var cell in cells)
            {
                if (cell.Value != null)
                {
                    if (cell.Value.CurrentGem != null)
                    {
                        cell.Value.CurrentGem.OnTouch -= TouchGem;
                        cell.Value.CurrentGem.OnUntouch -= UnTouchGem;
                        cell.Value.CurrentGem.UnLinkGem();
                        cell.Value.CurrentGem.DestroyGem(false);
                    }
                    // Destroying the cell object in Unity also takes down every gem object
                    // parented to it.
                    Destroy(cell.Value.gameObject);
                }
            }

            cells = new Dictionary<Vector2, FieldCell>();
            linkedGems = new List<GemElement>();
            gemsPool = new List<GemElement>();

            // The power-up gems went with the board, so they may spawn again on the next one.
            powerUpsOnField = PowerUpType.None;
            if (powerUps != null && powerUps.ContainsKey(PowerUpType.RainbowGem))
                powerUps[PowerUpType.RainbowGem].IsActive = false;
        }  

        /// <summary>
        /// Final teardown. After Clear, StopAllCoroutines halts any destroy, drop or refill
        /// sequence still running. powerUps is then swapped for an empty dictionary, so later
        /// ContainsKey lookups find no power-up.
        /// </summary>
        public void EndGame()
        {
            Clear();
            StopAllCoroutines();

            powerUps = new Dictionary<PowerUpType, PowerUp>();
        }

        #endregion

        #region Cell Control

        /// <summary>
        /// Returns null for positions outside the grid. DropDownGems and CreateGem check for that
        /// null.
        /// </summary>
        private FieldCell GetCell(int column, int row)
        {
            var position = new Vector2(column, row);

            return cells.ContainsKey(position) ? cells[position] : null;
        }

        private FieldCell GetCell(Vector2 position)
        {
            return cells.ContainsKey(position) ? cells[position] : null;
        }

        /// <summary>
        /// Looks up a cell by the three-component Position set in SetCellsCubePositions, using a
        /// linear search of all cells. A position off the board finds nothing and returns null,
        /// which RemoveGemBlock treats as a gap.
        /// </summary>
        private FieldCell GetCell(Vector3 position)
        {
            return cells.Values.FirstOrDefault(x => x.Position == position);
        }
        
        #endregion

        #region Touch Gems

        /// <summary>
        /// Begins a drag. It is ignored while a chain is being destroyed or when the gem cannot be
        /// interacted with.
        /// </summary>
        private void StartTouching(GemElement gem)
        {
            if (touchMode == TouchFieldMode.DestroyingGems || !gem.Info.IsInteractable)
                return;

            touchMode = TouchFieldMode.Touching;

            currentGem = gem;
            previosGemColor = gem.GemColor;
            currentGemColor = gem.GemColor;

            gem.Touch(TOUCH_GEM_TIME);

            // Every gem is made untouchable first. The flood fill below then marks as touchable
            // only the gems reachable from the start gem through matching colours.
            foreach (var cell in cells)
            {
                if (cell.Value.CurrentGem != null)
                {
                    cell.Value.CurrentGem.SetState(GemState.Untouchable);
                    cell.Value.SetState(GemState.Untouchable);
                }
            }

            // The fill can reach back to the start gem and mark it touchable. Setting it to
            // Touched afterwards overrides that.
            HighLightRelatedGems(gem.Cell, gem.GemColor);

            gem.SetState(GemState.Touched);
            linkedGems.Add(gem);

            GetCell(gem.Column, gem.Row).SetState(GemState.Touched);
        }

        /// <summary>
        /// Handles the finger entering another gem during a drag, and only gems adjacent to the
        /// current one count. Entering the gem before the current one in the chain undoes the last
        /// link. Entering any other gem that is not already Touched appends it to linkedGems and
        /// makes it the new current gem.
        /// </summary>
        private void TouchGem(GemElement gem)
        {
            if (currentGem == null)
                return;

            // This runs before the adjacency check, so the current gem's touch animation is
            // reversed even when the entered gem is rejected.
            currentGem.UnTouch(UNTOUCH_GEM_TIME);

            if (!currentGem.Cell.SubCells.ContainsValue(gem.Cell))
                return;

            // Backtracking: the current gem is taken off the chain and left touchable, so the
            // player can drag onto it again.
            if (currentGem.PreviousGemElement == gem)
            {
                gem.Touch(TOUCH_GEM_TIME);

                currentGem.SetState(GemState.Touchable);
                GetCell(currentGem.Column, currentGem.Row).SetState(GemState.Touchable);

                currentGem.UnLinkGem();
                linkedGems.Remove(currentGem);

                // exclude cells that don't have the same color but still untouchable
                currentGem = gem;

                // When stepping back onto a rainbow gem whose colour differs from the chain
                // colour, the reachable set is rebuilt from that gem, as when entering it forward.
                if (gem.Info.Type == GemType.PowerUpRainbowGem && gem.GemColor != currentGemColor)
                {
                    foreach (var cell in cells)
                    {
                        if (cell.Value.CurrentGem != null)
                        {
                            if (cell.Value.CurrentGem.CurrentState != GemState.Touched)
                            {
                                cell.Value.CurrentGem.SetState(GemState.Untouchable);
                                cell.Value.SetState(GemState.Untouchable);
                            }
                        }
                    }
                    previosGemColor = currentGemColor;
                    currentGemColor = gem.GemColor;
                    HighLightRelatedGems(gem.Cell, gem.GemColor);
                }

                return;
            }

            // A gem already in the chain cannot be added twice; the only way back into the chain
            // is the backtrack case above.
            if (gem.CurrentState == GemState.Touched)
                return;

            gem.Touch(TOUCH_GEM_TIME);

            gem.SetState(GemState.Touched);
            GetCell(gem.Column, gem.Row).SetState(GemState.Touched);

            // linkedGems.Count, read before the Add below, is the new gem's zero-based place in
            // the chain: the third gem linked gets 2.
            gem.LinkGem(currentGem, linkedGems.Count);

            currentGem = gem;
            linkedGems.Add(gem);

            // On a colour change, every gem not yet in the chain is reset to untouchable and the
            // fill restarts from the new gem with its colour. Example: a red chain entering a
            // GemColor.All gem sets previosGemColor to red and currentGemColor to All, and the
            // fill then accepts neighbours of any colour.
            if (gem.GemColor != currentGemColor)
            {
                foreach (var cell in cells)
                {
                    if (cell.Value.CurrentGem != null)
                    {
                        if (cell.Value.CurrentGem.CurrentState != GemState.Touched)
                        {
                            cell.Value.CurrentGem.SetState(GemState.Untouchable);
                            cell.Value.SetState(GemState.Untouchable);
                        }
                    }
                }
                previosGemColor = currentGemColor;
                currentGemColor = gem.GemColor;

                HighLightRelatedGems(gem.Cell, gem.GemColor);
            }
        }

        /// <summary>
        /// Ends a drag, whether or not the gem argument is null. All gems return to the neutral
        /// state and lose their links. A chain of three or more gems is handed to
        /// DestroyLinkedGems, and shorter ones are dropped.
        /// </summary>
        private void UnTouchGem(GemElement gem)
        {
            // The per-turn destroyed count starts from zero here. Every gem removed in the coming
            // DestroyLinkedGems run, blasts included, adds one.
            destroyedGemsCount = 0;
            touchMode = TouchFieldMode.NotTouching;

            if (currentGem != null)
            {
                currentGem.UnTouch(UNTOUCH_GEM_TIME);
            }

            currentGem = null;

            if (gem != null)
            {
                gem.UnTouch(UNTOUCH_GEM_TIME);
            }

            foreach (var cell in cells)
            {
                if (cell.Value.CurrentGem != null)
                {
                    cell.Value.CurrentGem.SetState(GemState.None);
                    cell.Value.SetState(GemState.None);
                    cell.Value.CurrentGem.UnLinkGem();
                }
            }

            // linkedGems is kept, not replaced, in this branch because the coroutine reads it.
            // DestroyLinkedGems replaces it itself once the chain is gone.
            if (linkedGems.Count > 2)
            {
                StartCoroutine(DestroyLinkedGems());
                UnHighlightTutorialGems();
                return;
            }

            linkedGems = new List<GemElement>();
        }
        
        #endregion

        #region Goal
        /// <summary>
        /// Besides answering, this shows the win results screen whenever score has reached the
        /// goal, so each call can trigger that screen.
        /// </summary>
        private bool IsGoalCompleted(Data.Match3Data data)
        {
            if (data.Score >= data.GoalScore)
            {
                Singleton<Match3GameplayManager>.Instance.ShowGameResults(true);
                return true;
            }
            return false;
        }
        
        #endregion

        #region Destroying

        /// <summary>
        /// Plays out one turn after a valid chain. It removes the chain gem by gem, sets off queued
        /// super gems, may create a new super gem, drops and refills gems, rebuilds the board on
        /// deadlock and then finishes the turn. Input stays locked from the start until the turn
        /// counters are updated, and touchMode blocks StartTouching meanwhile.
        /// </summary>
        private IEnumerator DestroyLinkedGems()
        {
            Singleton<MainInterface>.Instance.PlayerData.Match3Data.Interactable = false;
            
            touchMode = TouchFieldMode.DestroyingGems;

            var data = Singleton<MainInterface>.Instance.PlayerData.Match3Data;
            // Position, count and last gem are captured now because linkedGems is replaced later,
            // before the drop, and the super gem must appear where the chain ended.
            var i = linkedGems[linkedGems.Count - 1].Column;
            var j = linkedGems[linkedGems.Count - 1].Row;
            var gemsCount = linkedGems.Count;
            var lastGem = linkedGems[linkedGems.Count - 1];

            // Read before any gem goes, since DestroyGem uses isComplimentActiveDestroy for its
            // score bonus and each destroyed gem switches its cell's compliment off.
            isComplimentActiveDestroy = CheckComplimentState();

            // All chain gems but the last are removed in chain order, each with a rising sound
            // chosen by its place k. The last gem is handled after the loop.
            for (var k = 0; k < linkedGems.Count - 1; k++)
            {
                if (linkedGems[k].Info.Type == GemType.Blue ||
                    linkedGems[k].Info.Type == GemType.Red ||
                    linkedGems[k].Info.Type == GemType.Green ||
                    linkedGems[k].Info.Type == GemType.Purple)
                {
                    // Places 5 and 6 share the sixth sound, and every place from 7 on uses the
                    // seventh. Only the four colour types and hearts play a sound here.
                    switch (k)
                    {
                        case 0:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("crystal_destroy1");
                                break;
                            }
                        case 1:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("crystal_destroy2");
                                break;
                            }
                        case 2:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("crystal_destroy3");
                                break;
                            }
                        case 3:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("crystal_destroy4");
                                break;
                            }
                        case 4:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("crystal_destroy5");
                                break;
                            }
                        case 5:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("crystal_destroy6");
                                break;
                            }
                        case 6:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("crystal_destroy6");
                                break;
                            }
                        default:
                            {
                                if(k > 6)
                                    Singleton<SoundManager>.Instance.PlaySound("crystal_destroy7");
                                break;
                            }
                    }
                }
                if (linkedGems[k].Info.Type == GemType.Heart)
                {
                    switch (k)
                    {
                        case 0:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("heart_destroy1");
                                break;
                            }
                        case 1:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("heart_destroy2");
                                break;
                            }
                        case 2:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("heart_destroy3");
                                break;
                            }
                        case 3:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("heart_destroy4");
                                break;
                            }
                        case 4:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("heart_destroy5");
                                break;
                            }
                        case 5:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("heart_destroy6");
                                break;
                            }
                        case 6:
                            {
                                Singleton<SoundManager>.Instance.PlaySound("heart_destroy6");
                                break;
                            }
                        default:
                            {
                                if (k > 6)
                                    Singleton<SoundManager>.Instance.PlaySound("heart_destroy7");
                                break;
                            }
                    }
                }
                // DestroyGem only queues super gems in the chain here; it does not set them off.
                yield return DestroyGem(linkedGems[k]);
                linkedGems[k].Cell.SetComplimentState(false);
                // The pause between gems makes the removal play as a sequence.
                yield return new WaitForSeconds(DESTROY_GEM_TIME);
            }
            // The last gem's cell loses its compliment mark before the gem goes, while earlier
            // gems lost theirs after.
            lastGem.Cell.SetComplimentState(false);

            // The last gem always plays the seventh sound of its kind, whatever the chain length.
            if (lastGem.Info.Type == GemType.Blue ||
                    lastGem.Info.Type == GemType.Red ||
                    lastGem.Info.Type == GemType.Green ||
                    lastGem.Info.Type == GemType.Purple)
            Singleton<SoundManager>.Instance.PlaySound("crystal_destroy7");
            else if(lastGem.Info.Type == GemType.Heart)
            Singleton<SoundManager>.Instance.PlaySound("heart_destroy7");
            yield return DestroyGem(lastGem);
            yield return new WaitForSeconds(DESTROY_GEM_TIME);

            // Queued super gems go off only now, after the whole chain is gone, each with force so
            // it is not queued again.
            yield return DestroyLinkedSuperGems();

            // IsGoalCompleted is evaluated first on every turn, so its win screen check always
            // runs. TurnEnded then runs only when the goal is not reached, no tutorial is active
            // and more than 10 gems went this turn. Example: a chain of 5 that sets off a column
            // blast removing 7 more counts 12.
            if (!IsGoalCompleted(data) && !Singleton<TutorialManager>.Instance.IsTutorialActive && destroyedGemsCount > 10)
            {
                Singleton<Match3GameplayManager>.Instance.TurnEnded(destroyedGemsCount);
            }

            #region Super Gem Creating

            // Heart chains start the hearts tutorial and never create a super gem. Other chains
            // start a tutorial chosen by the girl's favourite and unfavourite gem types.
            if (lastGem.Info.Type != GemType.Heart)
            {
                if (lastGem.Info.Type == girl.FavoriteGem)
                {
                    Singleton<TutorialManager>.Instance.StartTutorial(TutorialType.Match3DestroyFavouriteGems);
                }
                else if (lastGem.Info.Type == girl.UnfavoriteGem)
                {
                    Singleton<TutorialManager>.Instance.StartTutorial(TutorialType.Match3DestroyUnFavouriteGems);
                }
                else
                {
                    Singleton<TutorialManager>.Instance.StartTutorial(TutorialType.Match3DestroyBaseGems);
                }

                // Super gems need a CurrentDateCount of at least 1 and a chain of 6 or more: 6 to
                // 8 gems give RemoveColumn, 9 to 11 give RemoveCross, and 12 or more give
                // RemoveBlock. The gem takes the chain colour, or previosGemColor when the last
                // gem's colour is GemColor.All.
                if (StaticData.Data.Profile.CurrentDateCount >= 1 && gemsCount > 5)
                {
                    switch (gemsCount)
                    {
                        case 6:
                        case 7:
                        case 8:
                            {
                                // Created in the last gem's cell, which DestroyGem has just
                                // emptied.
                                yield return CreateGem(i, j, GemType.RemoveColumn,
                                    lastGem.GemColor == GemColor.All ? previosGemColor : lastGem.GemColor, true);
                                break;
                            }
                        case 9:
                        case 10:
                        case 11:
                            {
                                yield return CreateGem(i, j, GemType.RemoveCross,
                                    lastGem.GemColor == GemColor.All ? previosGemColor : lastGem.GemColor, true);
                                break;
                            }
                        default:
                            {
                                if (gemsCount >= 12)
                                {
                                    yield return CreateGem(i, j, GemType.RemoveBlock,
                                        lastGem.GemColor == GemColor.All ? previosGemColor : lastGem.GemColor, true);
                                }
                                break;
                            }
                    }

                    yield return new WaitForSeconds(CREATE_GEM_TIME);

                    // The wait and this notice follow every branch of the switch; the notice is
                    // skipped only during tutorials.
                    if (!Singleton<TutorialManager>.Instance.IsTutorialActive)
                    {
                        Singleton<Match3GameplayManager>.Instance.SuperGemCreated();
                    }
                }
            }
            else
            {
                Singleton<TutorialManager>.Instance.StartTutorial(TutorialType.Match3DestroyHearts);
            }

            #endregion

            // The chain is cleared only now, after lastGem, i and j were used.
            linkedGems = new List<GemElement>();

            // The drop runs first, so refilling finds the gaps at the top of each column.
            yield return DropDownGems();
            yield return CreateNewGems();

            // When no connected group of three gems of one type remains, the whole board is
            // rebuilt with new cells and gems before the turn finishes.
            if (CheckDeadLocks())
            {
                Clear();
                PrepareBackgroundCells();
                yield return PrepareGems();
            }

            touchMode = TouchFieldMode.NotTouching;

            // A turn is charged only after everything settles. Extra-turn gems destroyed during
            // the turn have already added to TurnsLeft, so a chain holding one of them costs
            // nothing net.
            data.TurnsLeft--;

            // Cooldowns tick before TrySpawnCompliment, so a cooldown reaching zero on this turn
            // spawns the compliment at once.
            DecresePowerUpsCooldown();
            TrySpawnCompliment();
            Singleton<MainInterface>.Instance.PlayerData.Match3Data.Interactable = true;

            // This runs after input is unlocked, because on zero turns it locks input again and
            // shows the extra moves offer.
            CheckEndOfGame();

            // A used compliment is retired after TrySpawnCompliment has run, so its full cooldown
            // counts from the next turn. Example: with Cooldown 3, the three following turns lower
            // it to 0, and the third of them spawns a new compliment.
            if (isComplimentActiveDestroy && powerUps.ContainsKey(PowerUpType.Compliment))
            {
                powerUps[PowerUpType.Compliment].IsActive = false;
                powerUps[PowerUpType.Compliment].CurrentCooldown = powerUps[PowerUpType.Compliment].Cooldown;
            }
            isComplimentActiveDestroy = false;
        }

        /// <summary>
        /// True when any chain gem sits on a cell whose compliment is active; an empty chain gives
        /// false.
        /// </summary>
        private bool CheckComplimentState()
        {
            foreach (var gem in linkedGems)
            {
                if (gem.Cell.IsComplimentActive)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// When TurnsLeft has reached zero or below, locks input and offers extra moves. The price
        /// is ExtraMovesCost times 1.5 to the power BuyTurnsPower, cut to an integer: a cost of 10
        /// with BuyTurnsPower 2 gives 22, from 22.5. Watching an ad gives 1 turn, paying goes
        /// through confirmAction, and any cancel shows the lost results.
        /// </summary>
        private void CheckEndOfGame()
        {
            Data.Match3Data data = Singleton<MainInterface>.Instance.PlayerData.Match3Data;
            if (data.TurnsLeft <= 0)
            {
                data.Interactable = false;

                // Asks the server to buy turns. Only the callback passed to BuyExtraTurns grants 5
                // turns, unlocks input, records the quest step and sends the analytics event, so
                // nothing changes on the board until that callback runs.
                Action buyAction = () =>
                {
                    Singleton<NewServerManager>.Instance.BuyExtraTurns(Singleton<MainInterface>.Instance.PlayerData.Match3Data.BuyTurnsPower, () =>
                    {
                        Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.BuyExtraMoves, 1);

                        data.TurnsLeft = 5;
                        Singleton<MainInterface>.Instance.PlayerData.Match3Data.Interactable = true;

                        // The price is computed again inside the callback, from the BuyTurnsPower
                        // current at that moment.
                        int currentPrice = (int)(StaticData.Data.Consts.ExtraMovesCost *
                                                  Math.Pow(1.5, Singleton<MainInterface>.Instance.PlayerData.Match3Data.BuyTurnsPower));

                        Singleton<NewServerManager>.Instance.SendEvent(new AnalyticPurchaseExtraTurnsData
                        {
                            extra_turns_count = 5,
                            s_crystals = currentPrice,
                            n_extra_turns = Singleton<MainInterface>.Instance.PlayerData.Match3Data.BuyTurnsPower,
                        });

                        D2D.CreateCustom()
                            .Add("zone", Locale.GetDefault(Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.TitleKey))
                            .Add("girl", Locale.GetDefault(Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.Name))
                            .Add("dateLevel", Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.CurrentDate)
                            .Add("superDateLevel", Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.CurrentSuperDate)
                            .Send("buyExtraTurns");
                    });
                };

                // Buys at once when hard currency covers the price; otherwise it opens the crystal
                // shop.
                Action confirmAction = () =>
                {
                    if (Singleton<MainInterface>.Instance.PlayerData.MainData.HardCurrency >= (int)(StaticData.Data.Consts.ExtraMovesCost *
                                                                                                    Math.Pow(1.5, Singleton<MainInterface>.Instance.PlayerData.Match3Data.BuyTurnsPower)))
                    {
                        buyAction();
                    }
                    else
                    {
                        // Declared null first so the lambda can refer to itself. After each shop
                        // confirm the price is checked again; if the player is still short, the
                        // tooltip and shop open once more. A shop cancel ends the game as lost.
                        Action openShopAction = null;
                        openShopAction = () =>
                        {      
                            // The tooltip fills the localized text with the shortfall. Example: a
                            // price of 22 with 15 crystals shows 7, for 6 seconds.
                            Singleton<TooltipManager>.Instance.ShowFloatingTooltip(String.Format(Locale.Get("not_enough_crystalls_description"), ((int)(StaticData.Data.Consts.ExtraMovesCost *
                                    Math.Pow(1.5, Singleton<MainInterface>.Instance.PlayerData.Match3Data.BuyTurnsPower)) - Singleton<MainInterface>.Instance.PlayerData.MainData.HardCurrency)), 6f);
                    
                            Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals, 1, confirmCallback:  shopConfirm =>
                            {
                                if (Singleton<MainInterface>.Instance.PlayerData.MainData.HardCurrency >= (int)(StaticData.Data.Consts.ExtraMovesCost *
                                                                                                                Math.Pow(1.5, Singleton<MainInterface>.Instance.PlayerData.Match3Data.BuyTurnsPower)))
                                {
                                    buyAction();
                                }
                                else
                                {
                                    openShopAction();
                                }
                            }, cancelCallback: shopCancel => { Singleton<Match3GameplayManager>.Instance.ShowGameResults(false); });
                        };
                        openShopAction();
                    }
                };

                Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.ExtraMovesPopup, new ExtraMovesInfo
                {
                    scoreLeft = data.GoalScore - data.Score,
                    ZoneData = Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedZone,
                    cost = (int) (StaticData.Data.Consts.ExtraMovesCost *
                                  Math.Pow(1.5, Singleton<MainInterface>.Instance.PlayerData.Match3Data.BuyTurnsPower))
                }, 1, confirmCallback: confirmP =>
                {
                    // The popup's ad option grants a single turn and skips payment.
                    if(((UIExtraMovesPopup)confirmP).IsAdsConfirm)
                    {
                        data.TurnsLeft = 1;
                        Singleton<MainInterface>.Instance.PlayerData.Match3Data.Interactable = true;
                        return;
                    }    
                    confirmAction();
                }, cancelCallback: cancelP =>
                {
                    Singleton<Match3GameplayManager>.Instance.ShowGameResults(false);
                });
            }
        }
        
        /// <summary>
        /// Removes one gem and applies its effect. force lets super gems go off now instead of
        /// being queued, and it is passed to CanBeDestroyed. withEffect false removes the gem
        /// without score or effect. Blasts call this again for each gem they reach, so one call can
        /// remove many gems.
        /// </summary>
        private IEnumerator DestroyGem(GemElement gem, bool withEffect = true, bool force = false)
        {

            if (gem == null || !gem.CanBeDestroyed(force))
                yield break;

            // An unforced super gem is only marked, queued in needToDestroyGems and blinked;
            // DestroyLinkedSuperGems sets it off later with force. A gem already marked
            // DelayedDestroy is not queued a second time.
            if (!force && !gem.DelayedDestroy)
            {
                if (gem.Info.Type == GemType.RemoveBlock ||
                    gem.Info.Type == GemType.RemoveColumn ||
                    gem.Info.Type == GemType.RemoveCross)
                {
                    gem.DelayedDestroy = true;
                    needToDestroyGems.Add(gem);
                    gem.Blink();
                    yield break;
                }
            }
            
            var totalPoints = 0;
            
            var data = Singleton<MainInterface>.Instance.PlayerData.Match3Data;

            // The screen point is taken before the gem is destroyed, so the floating score text
            // shows where the gem was.
            var pos = Singleton<UIManager>.Instance.WorldToScreenPoint(gem.transform.position);
            
            // Handlers are removed because the same object may later be reused through the pool,
            // and CreateGem subscribes it again.
            gem.OnTouch -= TouchGem;
            gem.OnUntouch -= UnTouchGem;
            gem.OnStartTouch -= StartTouching;
            
            gem.UnLinkGem();
            gem.DestroyGem(true);

            // The count rises before the withEffect check, so removals without effect count too.
            destroyedGemsCount++;

            var cell = GetCell(gem.Column, gem.Row);
            if (cell == null)
                yield break;

            // The cell is emptied so DropDownGems sees a gap here.
            cell.CurrentGem = null;

            if (!withEffect)
                yield break;

            // Passion bonus factor: ScoreMultiplyer divided by 100 from the current upgrade level,
            // 0.75 when the skill exists without a level, and 0 without the skill. Example:
            // ScoreMultiplyer 50 gives 0.5.
            var passionSkill = StaticData.Data.UserSkills.FirstOrDefault(x => x.Type == UserSkillType.Passion);
            var passionSkillModifyer = 0f;
            
            if (passionSkill != null)
            {
                passionSkillModifyer = passionSkill.CurrentUpgradeLevel != null ? passionSkill.CurrentUpgradeLevel.ScoreMultiplyer / 100f : 0.75f;
            }

            var flirtSkill = StaticData.Data.GetUserSkill(UserSkillType.Flirt);
            var baseValue = gem.Info.BaseValue;

            // The favourite gem type multiplies the base value by a constant. The unfavourite type
            // divides it, unless the selected power-up flags include DisableUnfavoriteGem, which
            // is tested with a bitwise and.
            if (gem.Info.Type == girl.FavoriteGem) 
                baseValue = gem.Info.BaseValue * StaticConsts.FAVORITE_GEM_SCORE_MULTYPLIER;
            else if (gem.Info.Type == girl.UnfavoriteGem)
            {
                if ((Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedPowerUp & PowerUpType.DisableUnfavoriteGem) != PowerUpType.DisableUnfavoriteGem)
                {
                    baseValue = gem.Info.BaseValue / StaticConsts.UNFAVORITE_GEM_SCORE_MULTYPLIER;
                }
            }
            switch (gem.Info.Type)
            {
                // Hearts add no score. Each raises passion progress by one while progress is below
                // the level's ToNextLevel and the level limit (DefaultPassionLevelLimit plus the
                // skill's ExtraModifier) is at least the current level. Reaching ToNextLevel moves
                // to the level numbered one higher, if the static data has it.
                case GemType.Heart:
                {
                    var passionSkillForHeart = StaticData.Data.UserSkills.FirstOrDefault(x => x.Type == UserSkillType.Passion);
                    var modifierForHeart = 0;
                    if (passionSkillForHeart != null && passionSkillForHeart.CurrentUpgradeLevel != null)
                    {
                        modifierForHeart = (int)passionSkillForHeart.CurrentUpgradeLevel.ExtraModifier;
                    }

                    if (data.PassionLevelProgress < data.PassionLevel.ToNextLevel && StaticData.Data.Match3Data.DefaultPassionLevelLimit + modifierForHeart >= data.PassionLevel.Level)
                    {
                        data.PassionLevelProgress += 1;
                        Singleton<Match3GameplayManager>.Instance.ShowDestroyedValueText(gem.Info.BaseValue,  gem.Info.GetColor(), pos);

                        if (data.PassionLevelProgress >= data.PassionLevel.ToNextLevel)
                        {
                            Singleton<SoundManager>.Instance.PlaySound("heart_destroy8");
                            var newLevel = StaticData.Data.Match3Data.PassionLevels.FirstOrDefault(x => x.Level == data.PassionLevel.Level + 1);
                            if (newLevel != null)
                            {
                                data.PreviousPassionLevel = data.PassionLevel;
                                data.PassionLevel = newLevel;
                            }
                        }
                    }
                }
                    break;
                // Grants one turn at once and shows the value 1 in yellow.
                case GemType.AdditionalTurn:
                {
                    Singleton<Match3GameplayManager>.Instance.ShowDestroyedValueText(1, Color.yellow, pos);
                    data.TurnsLeft++;
                }
                    break;
                // Score for colour gems is the base value, raised while a compliment is active,
                // plus percent bonuses from the gem skill and the girl's gem upgrade, plus base ×
                // passion level × passion factor. Example: base 10 with Orgasm ScoreMultiplyer 150
                // gives 10 + 10×((int)1.5 + 1) = 30. A gem skill of 20 then adds 2, an upgrade
                // ScoreFactor of 1.5 adds 5, and passion level 2 with factor 0.75 adds 15, for 52.
                case GemType.Red:
                case GemType.Green:
                case GemType.Blue:
                case GemType.Purple:
                {
                    totalPoints = baseValue;
                    if (isComplimentActiveDestroy)
                    {
                        // Проверяем орг на увеличение очков.
                        var ograsmSkill = StaticData.Data.GetUserSkill(UserSkillType.Orgasm);
                        if (ograsmSkill != null && ograsmSkill.CurrentUpgradeLevel != null)
                        {
                            totalPoints += baseValue * ((int)(ograsmSkill.CurrentUpgradeLevel.ScoreMultiplyer / 100f) + 1);
                        }
                        else
                        {
                            totalPoints += baseValue;
                        }
                    }

                    var gemSkill = StaticData.Data.UserSkills.FirstOrDefault(x => x.Type == StaticConsts.GetUserSkill(gem.Info.Type));
                    // When no skill entry matches the gem type, or the girl has no upgrade entry
                    // for it, the coroutine ends early and no score is added.
                    if (gemSkill == null)
                        yield break;

                    if (gemSkill.CurrentUpgradeLevel != null)
                    {
                        totalPoints += (int)(baseValue * (gemSkill.CurrentUpgradeLevel.ScoreMultiplyer / 100f));
                    }

                    var upgradeData = girl.GemUpgrades.FirstOrDefault(x => x.UpgradeType == gem.Info.Type);
                    if (upgradeData == null)
                        yield break;

                    var multyplyerUpgrade = upgradeData.Upgrades.FirstOrDefault(x => x.UpgradeLevel == upgradeData.CurrentUpgradeLevel);
                    if (multyplyerUpgrade != null)
                    {
                        totalPoints += (int)(baseValue * (multyplyerUpgrade.ScoreFactor - 1));
                    }
                    
                    totalPoints += (int)(baseValue * data.PassionLevel.Level * passionSkillModifyer);
                    data.Score += totalPoints;

                    Singleton<Match3GameplayManager>.Instance.ShowDestroyedValueText(totalPoints, gem.Info.GetColor(), pos);
                }
                    break;
                // Costs a turn only when the gem's cell has no Bot neighbour, that is, on the
                // bottom row, which is where CheckLastLineGems removes it. Destroyed anywhere
                // else, it only shows -1.
                case GemType.RemoveTurn:
                {
                    Singleton<Match3GameplayManager>.Instance.ShowDestroyedValueText(-1, Color.black, pos);
                    if (gem.Cell.SubCells[GemLocation.Bot] == null)
                    {
                        data.TurnsLeft--;
                    }
                }
                    break;
                // Forces removal of the gems in every row of the gem's column, so queued super
                // gems hit on the way go off at once.
                case GemType.RemoveColumn:
                {
                    Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.ActivateFirstSuperGem, 1);
                    for (int i = 0; i < fieldSize.y; i++)
                    {
                        if (GetCell(gem.Column, i) != gem)
                            yield return DestroyGem(GetCell(gem.Column, i).CurrentGem, true, true);
                    }
                }
                    break;
                // Clears rings around the gem's cell; the gem's BaseValue sets the number of
                // rings.
                case GemType.RemoveBlock:
                {
                    Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.ActivateThirdSuperGem, 1);
                    yield return RemoveGemBlock(cell, gem.Info.BaseValue);
                }
                    break;
                // Clears the six rays leaving the cell, one per neighbour direction, each out to
                // the board edge.
                case GemType.RemoveCross:
                {
                    Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.ActivateSecondSuperGem, 1);
                    yield return RemoveGemsDirectly(cell.SubCells[GemLocation.LeftBot], GemLocation.LeftBot);
                    yield return RemoveGemsDirectly(cell.SubCells[GemLocation.LeftTop], GemLocation.LeftTop);
                    yield return RemoveGemsDirectly(cell.SubCells[GemLocation.RightBot], GemLocation.RightBot);
                    yield return RemoveGemsDirectly(cell.SubCells[GemLocation.RightTop], GemLocation.RightTop);
                    yield return RemoveGemsDirectly(cell.SubCells[GemLocation.Top], GemLocation.Top);
                    yield return RemoveGemsDirectly(cell.SubCells[GemLocation.Bot], GemLocation.Bot);
                }
                    break;
                // Point power-up: its bit is cleared from powerUpsOnField so another of this kind
                // may spawn. Score is the base value plus the Flirt ExtraModifier percent, plus
                // the passion bonus. Example: base 250, ExtraModifier 20 and passion level 1 with
                // factor 0.75 give 250 + 50 + 187 = 487.
                case GemType.PowerUp250Points:
                {
                    powerUpsOnField = powerUpsOnField & ~PowerUpType.PowerUp250Points;
                    totalPoints = baseValue;
                    if (flirtSkill != null && flirtSkill.CurrentUpgradeLevel != null)
                    {
                        totalPoints += (int)((totalPoints * flirtSkill.CurrentUpgradeLevel.ExtraModifier) / 100);
                    }
                    totalPoints += (int)(baseValue * data.PassionLevel.Level * passionSkillModifyer);
                    data.Score += totalPoints;

                    Singleton<Match3GameplayManager>.Instance.ShowDestroyedValueText(totalPoints, gem.Info.GetColor(), pos);
                }
                    break;
                // Same rule as the 250-point gem, for its own bit.
                case GemType.PowerUp500Points:
                {
                    powerUpsOnField = powerUpsOnField & ~PowerUpType.PowerUp500Points;
                    totalPoints = baseValue;
                    if (flirtSkill != null && flirtSkill.CurrentUpgradeLevel != null)
                    {
                        totalPoints += (int) ((totalPoints * flirtSkill.CurrentUpgradeLevel.ExtraModifier)/100);
                    }
                    totalPoints += (int)(baseValue * data.PassionLevel.Level * passionSkillModifyer);
                    data.Score += totalPoints;

                    Singleton<Match3GameplayManager>.Instance.ShowDestroyedValueText(totalPoints, gem.Info.GetColor(), pos);
                }
                    break;
                // Same rule as the 250-point gem, for its own bit.
                case GemType.PowerUp750Points:
                {
                    powerUpsOnField = powerUpsOnField & ~PowerUpType.PowerUp750Points;
                    totalPoints = baseValue;
                    if (flirtSkill != null && flirtSkill.CurrentUpgradeLevel != null)
                    {
                        totalPoints += (int)((totalPoints * (flirtSkill.CurrentUpgradeLevel.ExtraModifier)) / 100);
                    }
                    totalPoints += (int)(baseValue * data.PassionLevel.Level * passionSkillModifyer);
                    data.Score += totalPoints;

                    Singleton<Match3GameplayManager>.Instance.ShowDestroyedValueText(totalPoints, gem.Info.GetColor(), pos);
                }
                    break;
                // Same rule as the 250-point gem, for the ads power-up bit.
                case GemType.AdsPowerUp:
                {
                    powerUpsOnField = powerUpsOnField & ~PowerUpType.AdsPowerUp;
                    totalPoints = baseValue;
                    if (flirtSkill != null && flirtSkill.CurrentUpgradeLevel != null)
                    {
                        totalPoints += (int)((totalPoints * (flirtSkill.CurrentUpgradeLevel.ExtraModifier)) / 100);
                    }
                    totalPoints += (int)(baseValue * data.PassionLevel.Level * passionSkillModifyer);
                    data.Score += totalPoints;

                    Singleton<Match3GameplayManager>.Instance.ShowDestroyedValueText(totalPoints, gem.Info.GetColor(), pos);
                }
                    break;
                // The rainbow gem scores only its base value plus the passion bonus. It also puts
                // the RainbowGem power-up back to inactive with a full cooldown, which needs the
                // RainbowGem key in powerUps.
                case GemType.PowerUpRainbowGem:
                {
                    totalPoints = baseValue;
                    totalPoints += (int)(baseValue * data.PassionLevel.Level * passionSkillModifyer);
                    data.Score += totalPoints;

                    Singleton<Match3GameplayManager>.Instance.ShowDestroyedValueText(totalPoints, gem.Info.GetColor(), pos);
                    powerUps[PowerUpType.RainbowGem].IsActive = false;
                    powerUps[PowerUpType.RainbowGem].CurrentCooldown = powerUps[PowerUpType.RainbowGem].Cooldown;
                }
                    break;
                case GemType.None:
                    break;
                default:
                    // Any gem type not listed stops with ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Sets off the super gems queued during the chain, in queue order, with a pause after
        /// each. Forced calls never queue, so the list does not grow while it is walked, and it is
        /// replaced with an empty one at the end.
        /// </summary>
        private IEnumerator DestroyLinkedSuperGems()
        {
            if (needToDestroyGems != null)
            {
                for (int i = 0; i < needToDestroyGems.Count; i++)
                {
                    // A queued gem already set off by another blast had its DelayedDestroy reset
                    // when it went, so it is not destroyed a second time.
                    if (!needToDestroyGems[i].DelayedDestroy)
                        continue;
                    yield return DestroyGem(needToDestroyGems.ToArray()[i], true, true);
                    yield return new WaitForSeconds(DESTROY_GEM_TIME);
                }

                needToDestroyGems = new List<GemElement>();
            }
        }

        /// <summary>
        /// Walks in one direction to the board edge by recursion and destroys on the way back, so
        /// the farthest gem goes first and the starting cell's gem last. Example: with two cells
        /// beyond the start, the outermost gem goes, then the middle one, then the start gem. Empty
        /// cells pass null to DestroyGem, which returns at once.
        /// </summary>
        private IEnumerator RemoveGemsDirectly(FieldCell cell, GemLocation direction)
        {
            if (cell == null)
                yield break;

            if (cell.SubCells[direction] != null)
            {
                yield return RemoveGemsDirectly(cell.SubCells[direction], direction);
                yield return DestroyGem(cell.CurrentGem, true, true);
            }
            else
            {
                yield return DestroyGem(cell.CurrentGem, true, true);
            }
        }

        /// <summary>
        /// Destroys the centre gem, then ring after ring out to deep. Ring i takes 6i steps through
        /// GetNextPosition: one Top step, i−1 LeftTop steps, then i steps each of LeftBot, Bot,
        /// RightBot, RightTop and Top. Positions with no cell or no gem are skipped, and a short
        /// pause follows each removal. Example: deep 2 walks 6 steps, then 12.
        /// </summary>
        private IEnumerator RemoveGemBlock(FieldCell cell, int deep)
        {
            var currentPosition = cell.Position;
            if (cell != null && cell.CurrentGem != null)
            {
                yield return DestroyGem(cell.CurrentGem, true, true);
            }
            FieldCell subCell = null;

            for(int i = 1; i <= deep; i++)
            {
                currentPosition = GetNextPosition(currentPosition, GemLocation.Top);
                subCell = GetCell(currentPosition);
                if (subCell != null && subCell.CurrentGem != null)
                {
                    yield return DestroyGem(subCell.CurrentGem, true, true);
                    yield return new WaitForSeconds(0.033333335f);
                }

                for (int j = 0; j < (i - 1); j++)
                {
                    currentPosition = GetNextPosition(currentPosition, GemLocation.LeftTop);
                    subCell = GetCell(currentPosition);
                    if (subCell != null && subCell.CurrentGem != null)
                    {
                        yield return DestroyGem(subCell.CurrentGem, true, true);
                        yield return new WaitForSeconds(0.033333335f);
                    }
                }

                for (int j = 0; j < i; j++)
                {
                    currentPosition = GetNextPosition(currentPosition, GemLocation.LeftBot);
                    subCell = GetCell(currentPosition);
                    if (subCell != null && subCell.CurrentGem != null)
                    {
                        yield return DestroyGem(subCell.CurrentGem, true, true);
                        yield return new WaitForSeconds(0.033333335f);
                    }
                }

                for (int j = 0; j < i; j++)
                {
                    currentPosition = GetNextPosition(currentPosition, GemLocation.Bot);
                    subCell = GetCell(currentPosition);
                    if (subCell != null && subCell.CurrentGem != null)
                    {
                        yield return DestroyGem(subCell.CurrentGem, true, true);
                        yield return new WaitForSeconds(0.033333335f);
                    }
                }

                for (int j = 0; j < i; j++)
                {
                    currentPosition = GetNextPosition(currentPosition, GemLocation.RightBot);
                    subCell = GetCell(currentPosition);
                    if (subCell != null && subCell.CurrentGem != null)
                    {
                        yield return DestroyGem(subCell.CurrentGem, true, true);
                        yield return new WaitForSeconds(0.033333335f);
                    }
                }

                for (int j = 0; j < i; j++)
                {
                    currentPosition = GetNextPosition(currentPosition, GemLocation.RightTop);
                    subCell = GetCell(currentPosition);
                    if (subCell != null && subCell.CurrentGem != null)
                    {
                        yield return DestroyGem(subCell.CurrentGem, true, true);
                        yield return new WaitForSeconds(0.033333335f);
                    }
                }

                for (int j = 0; j < i; j++)
                {
                    currentPosition = GetNextPosition(currentPosition, GemLocation.Top);
                    subCell = GetCell(currentPosition);
                    if (subCell != null && subCell.CurrentGem != null)
                    {
                        yield return DestroyGem(subCell.CurrentGem, true, true);
                        yield return new WaitForSeconds(0.033333335f);

                    }
                }
            }
        }

        /// <summary>
        /// Offset for each direction in the three-component Position space. Opposite directions
        /// cancel (Top with Bot, LeftTop with RightBot, LeftBot with RightTop), so stepping out and
        /// back returns to the start. Other values leave the position unchanged.
        /// </summary>
        private Vector3 GetNextPosition(Vector3 oldPosition, GemLocation direction)
        {
            switch (direction)
            {
                case GemLocation.Top:
                    return oldPosition + new Vector3(0f, 1f, 1f);
                case GemLocation.Bot:
                    return oldPosition + new Vector3(0f, -1f, -1f);
                case GemLocation.LeftBot:
                    return oldPosition + new Vector3(-1f, 0f, -1f);
                case GemLocation.LeftTop:
                    return oldPosition + new Vector3(-1f, 1f, 0f);
                case GemLocation.RightBot:
                    return oldPosition + new Vector3(1f, -1f, 0f);
                case GemLocation.RightTop:
                    return oldPosition + new Vector3(1f, 0f, 1f);
                default:
                    return oldPosition + Vector3.zero;
            }
        }
        
        #endregion

        #region Compliment

        /// <summary>
        /// Marks a random cell for the compliment when the Compliment power-up exists, is inactive
        /// and has cooldown 0. A random index below cells.Count is split into column = index %
        /// columns and row = index / columns; on the default 7 by 8 board, 23 gives column 2, row
        /// 3. IsActive then blocks another mark until DestroyLinkedGems uses this one.
        /// </summary>
        private void TrySpawnCompliment()
        {
            if (powerUps != null && powerUps.ContainsKey(PowerUpType.Compliment) && !powerUps[PowerUpType.Compliment].IsActive && powerUps[PowerUpType.Compliment].CurrentCooldown == 0)
            {
                int row = UnityEngine.Random.Range(0, cells.Count);
                int column = row % (int)fieldSize.x;
                row /= (int)fieldSize.x;
                GetCell(column, row).SetComplimentState(true);
                powerUps[PowerUpType.Compliment].IsActive = true;
            }
        }

        /// <summary>
        /// Uses the same random pick, but marks the cell so CreateGem places the rainbow gem there
        /// while the board fills. This happens only when a rainbow gem definition exists, and
        /// CreateGem sets IsActive later.
        /// </summary>
        private void PrepareRainbowGemLocation()
        {
            if (powerUps != null && powerUps.ContainsKey(PowerUpType.RainbowGem) && !powerUps[PowerUpType.RainbowGem].IsActive && powerUps[PowerUpType.RainbowGem].CurrentCooldown == 0)
            {
                int row = UnityEngine.Random.Range(0, cells.Count);
                int column = row % (int)fieldSize.x;
                row /= (int)fieldSize.x;

                var gem = StaticData.Data.Gems.FirstOrDefault(x => x.Type == GemType.PowerUpRainbowGem);
                if (gem != null)
                {
                    GetCell(column, row).IsRanbowGemCanSpawn = true;
                }
            }
        }

        #endregion

        #region PowerUps Control

        /// <summary>
        /// Lowers each power-up cooldown by one per finished turn, never below 0.
        /// </summary>
        private void DecresePowerUpsCooldown()
        {
            if (powerUps != null)
            {
                foreach (var powerUp in powerUps)
                {
                    powerUp.Value.CurrentCooldown = Math.Max(0, powerUp.Value.CurrentCooldown - 1);
                }
            }
        }

        /// <summary>
        /// Tests whether a gem type's power-up bit is already set in powerUpsOnField. With
        /// forceUpdate it also sets the bit when it was clear, so a false answer then means the
        /// type was free and is now taken. Types without a bit return false.
        /// </summary>
        private bool CheckPowerUpOnField(GemType type, bool forceUpdate)
        {
            switch (type)
            {
                case GemType.PowerUp250Points:
                    {
                        if ((powerUpsOnField & PowerUpType.PowerUp250Points) != 0)
                        {
                            return true;
                        }
                        
                        if (forceUpdate)
                        {
                            powerUpsOnField = powerUpsOnField | PowerUpType.PowerUp250Points;
                        }
                    }
                    break;
                case GemType.PowerUp500Points:
                    {
                        if ((powerUpsOnField & PowerUpType.PowerUp500Points) != 0)
                        {
                            return true;
                        }

                        if (forceUpdate)
                        {
                            powerUpsOnField = powerUpsOnField | PowerUpType.PowerUp500Points;
                        }
                    }
                    break;
                case GemType.PowerUp750Points:
                    {
                        if ((powerUpsOnField & PowerUpType.PowerUp750Points) != 0)
                        {
                            return true;
                        }

                        if (forceUpdate)
                        {
                            powerUpsOnField = powerUpsOnField | PowerUpType.PowerUp750Points;
                        }
                    }
                    break;
                case GemType.AdsPowerUp:
                    {
                        if ((powerUpsOnField & PowerUpType.AdsPowerUp) != 0)
                        {
                            return true;
                        }

                        if (forceUpdate)
                        {
                            powerUpsOnField = powerUpsOnField | PowerUpType.AdsPowerUp;
                        }
                    }
                    break;
                case GemType.PowerUpRainbowGem:
                    {
                        if ((powerUpsOnField & PowerUpType.RainbowGem) != 0)
                        {
                            return true;
                        }

                        if (forceUpdate)
                        {
                            powerUpsOnField = powerUpsOnField | PowerUpType.RainbowGem;
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Forcibly removes gems of the listed types that sit on the bottom row; continue skips all
        /// other types and moves to the next column. If anything was removed, the goal is checked
        /// and gems drop again. DropDownGems then calls this method anew, so the cycle repeats
        /// until no such gem sits on the bottom row.
        /// </summary>
        private IEnumerator CheckLastLineGems()
        {
            bool needToDrop = false;
            for (var i = 0; i < fieldSize.x; i++)
            {
                if (cells[new Vector2(i, (int)fieldSize.y - 1)].CurrentGem != null)
                {
                    switch (GetCell(i, (int)fieldSize.y - 1).CurrentGem.Info.Type)
                    {
                        case GemType.AdditionalTurn:
                        case GemType.RemoveTurn:
                        case GemType.PowerUp250Points:
                        case GemType.PowerUp500Points:
                        case GemType.PowerUp750Points:
                        case GemType.AdsPowerUp:
                            break;
                        default:
                            continue;
                    }
                    yield return DestroyGem(GetCell(i, (int)fieldSize.y - 1).CurrentGem, true, true);
                    yield return new WaitForSeconds(DESTROY_GEM_TIME);
                    needToDrop = true;
                }
            }

            if (needToDrop)
            {
                // Only the win screen side effect is used here; the result is ignored.
                IsGoalCompleted(Singleton<MainInterface>.Instance.PlayerData.Match3Data);

                yield return DropDownGems();
            }
        }

        #endregion

        #region Drop/Create

        /// <summary>
        /// Lets gems fall within each column. Scanning from the bottom row up, it counts the gaps
        /// seen so far and moves each gem down by that count. Example: with rows 7 empty, 6 gem, 5
        /// empty and 4 gem, the row-6 gem falls to 7 and the row-4 gem, with two gaps below, falls
        /// to 6. Gaps end up at the top for CreateNewGems.
        /// </summary>
        private IEnumerator DropDownGems()
        {
            int emptyCells = 0;
            for (var i = 0; i < fieldSize.x; i++)
            {
                for (var j = (int)fieldSize.y - 1; j >= 0; j--)
                {
                    if (GetCell(i, j) == null)
                        continue;

                    // build space to drop
                    if (GetCell(i, j).CurrentGem == null)
                    {
                        emptyCells++;
                        continue;
                    }
                    
                    // drop down
                    if (emptyCells > 0)
                    {
                        var startPos = GetCell(i, j).transform.position;
                        var endPos = GetCell(i, j + emptyCells).transform.position;

                        var direction = endPos - startPos;
                        var curGem = GetCell(i, j).CurrentGem;

                        curGem.IsAnimationLocked = true;
                        // The tween moves the gem's world position from its old cell to the new
                        // one while IsAnimationLocked holds off other animations, then plays a
                        // short jump on completion.
                        DOVirtual.Float(0, 1, DROP_DOWN_GEM_TIME, value =>
                        {
                            curGem.transform.position = startPos + direction * (value);

                        }).OnComplete(() =>
                        {
                            curGem.IsAnimationLocked = false;
                            curGem.ClearAllAnimations();
                            curGem.PlayAnimation(IdleAnimationType.FastJump);
                        });

                        // Reparented keeping its world position, so the tween, which sets world
                        // positions, still starts from the old cell.
                        GetCell(i, j).CurrentGem.transform.SetParent(GetCell(i, j + emptyCells).transform, true);

                        // Both sides of the link are updated. The gem's Column, Row and Cell must
                        // match its new cell because touch handling and GetCell lookups use them.
                        GetCell(i, j + emptyCells).CurrentGem = GetCell(i, j).CurrentGem;
                        GetCell(i, j + emptyCells).CurrentGem.Column = i;
                        GetCell(i, j + emptyCells).CurrentGem.Row = j + emptyCells;
                        GetCell(i, j).CurrentGem = null;
                        
                        GetCell(i, j + emptyCells).CurrentGem.Cell = GetCell(i, j + emptyCells);
                    }
                }
                // The gap count starts again for each column.
                emptyCells = 0;
            }
            yield return new WaitForSeconds(DROP_DOWN_GEM_TIME);

            yield return CheckLastLineGems();
        }

        /// <summary>
        /// True when the board has no move: no connected group of three or more gems of one type.
        /// Each cell starts a flood fill through CheckCell. Gems visited by an earlier fill are not
        /// counted again, and the scan stops at the first group found.
        /// </summary>
        private bool CheckDeadLocks()
        {
            checkedCells = new bool[(int)fieldSize.x, (int)fieldSize.y];
            for (var i = 0; i < fieldSize.x; i++)
            {
                for (var j = 0; j < fieldSize.y; j++)
                {
                    checkedCells[i,j] = true;
                    var neighborCellsCount = CheckCell(GetCell(i, j));
                    // The start cell counts as 1, so two connected neighbours are enough.
                    if (1 + neighborCellsCount > 2)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Counts the gems reachable from the cell through unvisited neighbours of the same gem
        /// type, marking each one visited. A same-type gem that is not interactable is marked but
        /// neither counted nor expanded. Example: for three red gems in a line A-B-C, starting from
        /// A, B counts 1 plus CheckCell(B), which counts C, so A's total is 2.
        /// </summary>
        private int CheckCell(FieldCell cell)
        {
            var connectedCount = 0;
            if (cell == null)
                return connectedCount;

            foreach (var subCell in cell.SubCells)
            {
                if (subCell.Value == null)
                    continue;

                if (subCell.Value.CurrentGem == null)
                    continue;
                
                // Gem type, not colour, decides matching here.
                if (subCell.Value.CurrentGem.Info.Type != cell.CurrentGem.Info.Type
                    || checkedCells[subCell.Value.CurrentGem.Column, subCell.Value.CurrentGem.Row])
                    continue;
                
                checkedCells[subCell.Value.CurrentGem.Column, subCell.Value.CurrentGem.Row] = true;

                if (subCell.Value.CurrentGem.Info.IsInteractable)
                {
                    connectedCount += 1 + CheckCell(GetCell(subCell.Value.CurrentGem.Column, subCell.Value.CurrentGem.Row));
                }
            }

            return connectedCount;
        }

        /// <summary>
        /// Fills every empty cell, column by column from the top row down. When the RainbowGem
        /// power-up is ready (inactive, cooldown 0), the first empty cell found gets the rainbow
        /// gem and IsActive is set, so the remaining cells get random gems.
        /// </summary>
        private IEnumerator CreateNewGems()
        {
            for (var i = 0; i < fieldSize.x; i++)
            {
                for (var j = 0; j < fieldSize.y; j++)
                {
                    if (GetCell(i, j).CurrentGem == null)
                    {
                        if (powerUps.ContainsKey(PowerUpType.RainbowGem) && !powerUps[PowerUpType.RainbowGem].IsActive && 
                            powerUps[PowerUpType.RainbowGem].CurrentCooldown == 0)
                        {
                            GetCell(i, j).IsRanbowGemCanSpawn = true;
                            powerUps[PowerUpType.RainbowGem].IsActive = true;
                            yield return CreateGem(i, j, GemType.None, GemColor.None, true);
                        }
                        else
                        {
                            yield return CreateGem(i, j, GemType.None, GemColor.None, true);
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }

            yield return new WaitForSeconds(CREATE_GEM_TIME);
        }

        /// <summary>
        /// Places one gem in the cell at column, row. A pending rainbow spawn on the cell overrides
        /// the requested type. Otherwise GemType.None picks a weighted random gem, and any other
        /// type uses its static definition. Nothing is placed when the prefab, the cell or the gem
        /// definition is missing.
        /// </summary>
        private IEnumerator CreateGem(int column, int row, GemType gemType = GemType.None,
            GemColor color = GemColor.None, bool canCreateTurnGems = true)
        {
            // check data
            if (gemElementprefab == null || cells == null || GetCell(column, row) == null)
                yield break;

            // find gem info
            Gem gemInfo = null;

            if (GetCell(column, row).IsRanbowGemCanSpawn)
            {
                gemInfo = StaticData.Data.Gems.FirstOrDefault(x => x.Type == GemType.PowerUpRainbowGem);
                powerUps[PowerUpType.RainbowGem].IsActive = true;
                GetCell(column, row).IsRanbowGemCanSpawn = false;
            }
            else
            {
                gemInfo = gemType == GemType.None
                    ? GetRandomGemInfo(GetCell(column, row), canCreateTurnGems)
                    : StaticData.Data.Gems.FirstOrDefault(x => x.Type == gemType);
            }
            

            if (gemInfo == null)
                yield break;

            // create transform
            var gem = GetFreeGem(GetCell(column, row).transform);

            // color is GemColor.None for random gems and the chain colour for super gems.
            gem.Init(gemInfo, color);
            gem.Appear(CREATE_GEM_TIME);
            
            // The gem starts sending touch, release and drag-start events to this field;
            // DestroyGem removes these handlers.
            gem.OnTouch += TouchGem;
            gem.OnUntouch += UnTouchGem;
            gem.OnStartTouch += StartTouching;

            gem.Column = column;
            gem.Row = row;
            gem.SetState(GemState.None);

            // Any gem object still in the cell is destroyed so the cell holds only the new one.
            if (GetCell(column, row).CurrentGem != null && GetCell(column, row).CurrentGem.gameObject != null)
                Destroy(GetCell(column, row).CurrentGem.gameObject);

            GetCell(column, row).CurrentGem = gem;
            gem.Cell = GetCell(column, row);
            
            // The first time each special type appears, it is highlighted and its tutorial starts.
            // Completed tutorials are not shown again.
            switch (gemInfo.Type)
            {
                case GemType.AdditionalTurn:
                    if (!Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialType.Match3AdditionalTurnGemAppears))
                    {
                        gem.Highlight(TutorialType.Match3AdditionalTurnGemAppears, 151, false);
                        Singleton<TutorialManager>.Instance.StartTutorial(
                            TutorialType.Match3AdditionalTurnGemAppears);
                    }
                    break;
                case GemType.RemoveTurn:
                    if (!Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialType.Match3RemoveTurnGemAppears))
                    {
                        gem.Highlight(TutorialType.Match3RemoveTurnGemAppears, 151, false);
                        Singleton<TutorialManager>.Instance.StartTutorial(
                            TutorialType.Match3RemoveTurnGemAppears);
                    }
                    break;
                case GemType.RemoveColumn:
                    if (!Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialType.Match3DestroyFiveGems))
                    {
                        gem.Highlight(TutorialType.Match3DestroyFiveGems, 151, false);
                        Singleton<TutorialManager>.Instance.StartTutorial(
                            TutorialType.Match3DestroyFiveGems);
                    }
                    break;
                case GemType.RemoveCross:
                    if (!Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialType.Match3DestroySixGems))
                    {
                        gem.Highlight(TutorialType.Match3DestroySixGems, 151, false);
                        Singleton<TutorialManager>.Instance.StartTutorial(
                            TutorialType.Match3DestroySixGems);
                    }
                    break;
                case GemType.RemoveBlock:
                    if (!Singleton<TutorialManager>.Instance.IsTutorialComplete(TutorialType.Match3DestroySevenGems))
                    {
                        gem.Highlight(TutorialType.Match3DestroySevenGems, 151, false);
                        Singleton<TutorialManager>.Instance.StartTutorial(
                            TutorialType.Match3DestroySevenGems);
                    }
                    break;
            }
            // Waits a frame after each gem, so filling a whole board spreads over many frames.
            yield return new WaitForEndOfFrame();

        }

        /// <summary>
        /// Reuses the first pooled gem whose IsFree flag is set, moving it under the given cell at
        /// local zero and activating it. Otherwise it clones the prefab under that cell and adds
        /// the clone to the pool. Either way the gem leaves marked as not free.
        /// </summary>
        private GemElement GetFreeGem(Transform parentTransform)
        {
            if (gemsPool == null)
            {
                gemsPool = new List<GemElement>();
            }

            var gem = gemsPool.FirstOrDefault(x => x.IsFree);

            if (gem != null)
            {
                gem.transform.parent = parentTransform;
                gem.transform.localPosition = Vector3.zero;
                gem.IsFree = false;
                gem.gameObject.SetActive(true);
                return gem;
            }

            gem = Instantiate(gemElementprefab, parentTransform, false);
            gem.IsFree = false;
            gemsPool.Add(gem);

            return gem;
        }

        #endregion

        #region Highlight

        /// <summary>
        /// Flood fill that marks as Touchable every gem the chain could reach from the cell. A
        /// neighbour is skipped when it is already Touched or Touchable, which ends the recursion,
        /// or when it is not interactable. It is accepted when its colour equals color, or when it
        /// or the cell's gem is GemColor.All. From an All cell the fill continues with each
        /// neighbour's own colour; from a coloured cell, an All neighbour is marked but not
        /// expanded.
        /// </summary>
        private void HighLightRelatedGems(FieldCell cell, GemColor color)
        {
            if (cell == null)
                return;

            foreach (var subcell in cell.SubCells)
            {
                if (subcell.Value == null)
                    continue;

                if (subcell.Value.CurrentGem == null)
                    continue;

                if (subcell.Value.CurrentGem.CurrentState == GemState.Touched ||
                    subcell.Value.CurrentGem.CurrentState == GemState.Touchable ||
                    !subcell.Value.CurrentGem.Info.IsInteractable)
                    continue;

                if (color != subcell.Value.CurrentGem.GemColor && cell.CurrentGem.GemColor != GemColor.All && subcell.Value.CurrentGem.GemColor != GemColor.All)
                    continue;

                subcell.Value.CurrentGem.SetState(GemState.Touchable);
                subcell.Value.SetState(GemState.Touchable);
                
                if (cell.CurrentGem.GemColor == GemColor.All)
                {
                    HighLightRelatedGems(subcell.Value, subcell.Value.CurrentGem.GemColor);
                }
                else if (subcell.Value.CurrentGem.GemColor != GemColor.All)
                {
                    HighLightRelatedGems(subcell.Value, color);
                }
            }
        }

        #endregion

        #region Prepare Fiel

        /// <summary>
        /// Links each cell to up to six neighbours. Rows grow downward, so Top is row j−1 and Bot
        /// is row j+1. Odd columns sit half a cell higher, so their side neighbours are rows j−1
        /// and j, while even columns use rows j and j+1. Example: cell (1,3) has LeftTop (0,2) and
        /// LeftBot (0,3); cell (2,3) has LeftTop (1,3) and LeftBot (1,4). Directions past the edge
        /// are not assigned.
        /// </summary>
        private void SetCellsLinks()
        {
            for (var i = 0; i < fieldSize.x; i++)
            {
                for (var j = 0; j < fieldSize.y; j++)
                {
                    if (GetCell(i, j) == null)
                        continue;

                    if (j - 1 >= 0)
                        GetCell(i, j).SubCells[GemLocation.Top] = GetCell(i, j - 1);
                    
                    if (j + 1 < fieldSize.y)
                        GetCell(i, j).SubCells[GemLocation.Bot] = GetCell(i, j + 1);

                    var offset = 0;
                    
                    if (i % 2 == 0)
                    {
                        offset = 0;
                    }
                    else
                    {
                        offset = 1;
                    }
                    
                    if (i - 1 >= 0)
                    {
                        if (j - offset >= 0)
                            GetCell(i, j).SubCells[GemLocation.LeftTop] = GetCell(i - 1, j - offset);
                    
                        if (j + 1 - offset < fieldSize.y)
                            GetCell(i, j).SubCells[GemLocation.LeftBot] = GetCell(i - 1, j + 1 - offset);
                    }

                    if (i + 1 < fieldSize.x)
                    {
                        if (j - offset >= 0)
                            GetCell(i, j).SubCells[GemLocation.RightTop] = GetCell(i + 1, j - offset);
                    
                        if (j + 1 - offset < fieldSize.y)
                            GetCell(i, j).SubCells[GemLocation.RightBot] = GetCell(i + 1, j + 1 - offset);
                    }
                }
            }

            // Cube positions need the links, so they are computed after.
            SetCellsCubePositions();
        }

        /// <summary>
        /// Gives each cell's neighbours the cell's Position plus the direction offset, in
        /// column-major order. All cells start at zero, so positions spread out from cell (0,0).
        /// For example, (0,0) sets (1,0) to (1,0,1) through RightTop, and (1,0) then sets (0,0)
        /// back to zero through LeftBot. GetCell(Vector3) and RemoveGemBlock depend on these
        /// positions.
        /// </summary>
        private void SetCellsCubePositions()
        {
            for (var i = 0; i < fieldSize.x; i++)
            {
                for (var j = 0; j < fieldSize.y; j++)
                {
                    var cell = GetCell(i, j);
                    if (cell == null)
                        continue;
                    foreach (GemLocation direction in Enum.GetValues(typeof(GemLocation)))
                    {
                        if (cell.SubCells[direction] != null)
                        {
                            cell.SubCells[direction].Position = GetNextPosition(cell.Position, direction);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the grid column by column: x grows by the cell width per column and y falls by
        /// the cell height per row, with odd columns raised half a cell. Example with a cell size
        /// of 1 by 1: cell (0,2) sits at (0,−2) and cell (1,0) at (1,0.5). Only the upper half of
        /// rows may hold point and ads power-ups, which is rows 0 to 3 of 8.
        /// </summary>
        private void PrepareBackgroundCells()
        {
            var x = 0f;
            var y = 0f;
            for(var i = 0; i < fieldSize.x; i++)
            {
                for (var j = 0; j < fieldSize.y; j++)
                {
                    float oddColumnOffset = 0;
                    var cell = Instantiate(fieldCellprefab, backgroundTransform, false);
                    cell.Init();
                    if (i%2 == 0)
                    {
                        oddColumnOffset = 0;
                    }
                    else
                    {
                        oddColumnOffset = -fieldCellprefab.Size.y / 2;
                    }
                    cell.transform.localPosition = new Vector3(x, y - oddColumnOffset, 0f);
                    cell.Position = Vector3.zero;
                    cells.Add(new Vector2(i, j), cell);
                    GetCell(i, j).CanSpawnPowerUps = j < fieldSize.y / 2;
                    y -= fieldCellprefab.Size.y;
                }
                x += fieldCellprefab.Size.x;
                y = 0;
            }
            // Links, the compliment mark and the rainbow location need every cell present, so they
            // follow the loop.
            SetCellsLinks();
            TrySpawnCompliment();
            PrepareRainbowGemLocation();
        }

        /// <summary>
        /// Fills every cell without extra-turn or remove-turn gems and rebuilds the whole board by
        /// recursion while no group of three exists. It then clears special gems off the bottom row
        /// and fills any gaps that leaves.
        /// </summary>
        private IEnumerator PrepareGems()
        {
            for (var i = 0; i < fieldSize.x; i++)
            {
                for (var j = 0; j < fieldSize.y; j++)
                {
                    yield return CreateGem(i, j, GemType.None, GemColor.None, false);
                }
            }

            if (CheckDeadLocks())
            {
                Clear();
                PrepareBackgroundCells();
                yield return PrepareGems();
            }

            yield return CheckLastLineGems();
            yield return CreateNewGems();
        }

        /// <summary>
        /// Weighted random pick among the player's gem definitions. The first pass sums the weights
        /// of eligible gems, and the second finds the one whose range holds a random value in [0,
        /// sum). Point and ads power-ups are eligible only in cells with CanSpawnPowerUps and while
        /// their bit is clear, and the Flirt skill raises their weight by ScoreMultiplyer percent.
        /// Example: red 30, blue 30 and a 250-point gem at 10 raised to 15 by Flirt 50 sum to 75,
        /// and 62 falls in [60, 75), picking the power-up.
        /// </summary>
        private Gem GetRandomGemInfo(FieldCell cell, bool withTurnGems = true)
        {
            var gemsInfo = withTurnGems
                ? Singleton<MainInterface>.Instance.PlayerData.Match3Data.Gems
                : Singleton<MainInterface>.Instance.PlayerData.Match3Data.Gems
                    .Where(x => x.Type != GemType.AdditionalTurn && x.Type != GemType.RemoveTurn);

            var maxValue = 0;
            var currentValue = 0;

            foreach (var gemInfo in gemsInfo)
            {
                if (CheckPowerUpOnField(gemInfo.Type, false))
                    continue;

                if ((gemInfo.Type == GemType.PowerUp250Points ||
                    gemInfo.Type == GemType.PowerUp500Points ||
                    gemInfo.Type == GemType.PowerUp750Points ||
                    gemInfo.Type == GemType.AdsPowerUp) && !cell.CanSpawnPowerUps)
                    continue;

                var gemWeight = gemInfo.Weight;

                if (gemInfo.Type == GemType.PowerUp250Points ||
                    gemInfo.Type == GemType.PowerUp500Points ||
                    gemInfo.Type == GemType.PowerUp750Points ||
                    gemInfo.Type == GemType.AdsPowerUp)
                {
                    var flirtSkill = StaticData.Data.GetUserSkill(UserSkillType.Flirt);
                    if (flirtSkill != null && flirtSkill.CurrentUpgradeLevel != null)
                    {
                        gemWeight += (int)(gemInfo.Weight * flirtSkill.CurrentUpgradeLevel.ScoreMultiplyer / 100);
                    }
                }

                maxValue += gemWeight;
            }

            // Random.Range with ints excludes the upper bound. When every eligible weight is 0, no
            // range holds the value and null is returned, so CreateGem leaves the cell empty.
            var randomValue = UnityEngine.Random.Range(0, maxValue);

            Gem gem = null;
            foreach (var gemInfo in gemsInfo)
            {
                if (CheckPowerUpOnField(gemInfo.Type, false))
                    continue;

                if ((gemInfo.Type == GemType.PowerUp250Points ||
                     gemInfo.Type == GemType.PowerUp500Points ||
                     gemInfo.Type == GemType.PowerUp750Points ||
                     gemInfo.Type == GemType.AdsPowerUp) && !cell.CanSpawnPowerUps)
                    continue;

                var gemWeight = gemInfo.Weight;

                if (gemInfo.Type == GemType.PowerUp250Points ||
                    gemInfo.Type == GemType.PowerUp500Points ||
                    gemInfo.Type == GemType.PowerUp750Points ||
                    gemInfo.Type == GemType.AdsPowerUp)
                {
                    // As in the first pass, so the running totals end at maxValue.
                    if (!CheckPowerUpOnField(gemInfo.Type, false))
                    {
                        var flirtSkill = StaticData.Data.GetUserSkill(UserSkillType.Flirt);
                        if (flirtSkill != null && flirtSkill.CurrentUpgradeLevel != null)
                        {
                            gemWeight += (int)(gemInfo.Weight * flirtSkill.CurrentUpgradeLevel.ScoreMultiplyer / 100);
                        }
                    }
                }

                // The range is [currentValue, currentValue + gemWeight): a value equal to the
                // upper boundary goes to the next gem, and a gem of weight 0 is never picked.
                if (gemWeight + currentValue > randomValue && currentValue <= randomValue)
                {
                    gem = gemInfo;
                    // For point and ads power-ups the pick also sets the type's bit, so no second
                    // one spawns while this one is on the board. If the bit was already set, the
                    // method calls itself for a new pick.
                    if (!((gemInfo.Type == GemType.PowerUp250Points ||
                         gemInfo.Type == GemType.PowerUp500Points ||
                         gemInfo.Type == GemType.PowerUp750Points ||
                         gemInfo.Type == GemType.AdsPowerUp) && CheckPowerUpOnField(gemInfo.Type, true)))
                        break;
                    
                    gem = GetRandomGemInfo(cell, withTurnGems);
                    
                    break;
                }

                currentValue += gemWeight;
            }

            return gem;
        }

        #endregion

        #region Tutorial

        /// <summary>
        /// Only the StartMatchGemHighlight tutorial stage is handled here: input is locked and a
        /// matchable group is highlighted.
        /// </summary>
        private void OnTutorialStageStarted(TutorialStage stage)
        {
            if (stage.Id != TutorialStageType.StartMatchGemHighlight)
            {
                return;
            }

            Singleton<MainInterface>.Instance.PlayerData.Match3Data.Interactable = false;
            FindGemToHighlight();
        }

        /// <summary>
        /// Removes tutorial highlighting from every gem; UnTouchGem calls it once a chain of three
        /// or more is released.
        /// </summary>
        private void UnHighlightTutorialGems()
        {
            for (int i = 0; i < fieldSize.x; i++)
            {
                for (int j = 0; j < fieldSize.y; j++)
                {
                    if (GetCell(i, j).CurrentGem != null)
                    {
                        GetCell(i, j).CurrentGem.Highlight(false);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same scan as CheckDeadLocks, but highlights the gems of the first group of
        /// three or more for the tutorial, starting from that group's first cell in column-major
        /// order.
        /// </summary>
        private void FindGemToHighlight()
        {
            checkedCells = new bool[(int)fieldSize.x, (int)fieldSize.y];
            for (var i = 0; i < fieldSize.x; i++)
            {
                for (var j = 0; j < fieldSize.y; j++)
                {
                    checkedCells[i, j] = true;
                    var neighborCellsCount = CheckCell(GetCell(i, j));
                    if (1 + neighborCellsCount > 2)
                    {
                        HighlightRelatedTutorialGems(GetCell(i, j));
                        return;
                    }
                }
            }
        }
        
        /// <summary>
        /// Highlights the cell's gem and spreads to neighbours of the same colour, or to all
        /// neighbours when the cell's gem is GemColor.All, marking them Touchable. Neighbours that
        /// are already Touchable are skipped, which ends the recursion. Unlike CheckCell, it
        /// compares colours rather than gem types.
        /// </summary>
        private void HighlightRelatedTutorialGems(FieldCell cell)
        {
            if (cell.CurrentGem == null)
                return;
            
            cell.CurrentGem.Highlight(TutorialType.Match3StartMatch, 151, true);

            foreach (var subcell in cell.SubCells)
            {
                if (subcell.Value == null)
                    continue;

                if (subcell.Value.CurrentGem == null)
                    continue;

                if (subcell.Value.CurrentGem.CurrentState == GemState.Touchable)
                    continue;

                if (cell.CurrentGem.GemColor != subcell.Value.CurrentGem.GemColor && cell.CurrentGem.GemColor != GemColor.All)
                    continue;

                subcell.Value.SetState(GemState.Touchable);
                subcell.Value.CurrentGem.SetState(GemState.Touchable);
                
                HighlightRelatedTutorialGems(subcell.Value);
            }
        }

        /// <summary>
        /// Unsubscribes from the tutorial manager so the singleton no longer calls a destroyed
        /// field.
        /// </summary>
        private void OnDestroy()
        {
            Singleton<TutorialManager>.Instance.OnTutorialStageStarted -= OnTutorialStageStarted;
        }

        #endregion
        
        #region Update

        private void Update()
        {
        }
        #endregion
    }
}
