/*
 * Turns mouse presses on a 9×9 grid into swap requests and plays DOTween animations for swaps,
 * matches, falling animals and the board sliding in and out. A press records the cell under the
 * pointer and selects its animal. The release picks one neighbouring direction and hands a Swap to
 * swipeHandler, which decides whether it is legal. Each animation method takes a completion
 * callback that the level controller chains into its match loop, and userInteractionEnabled blocks
 * input meanwhile. Tile and animal views are spawned under their own parents and recycled in bulk.
 */
using System;
using System.Collections.Generic;

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class BoardController : MonoBehaviour {

    // Поле и его преобразования
    public Level level;
    /// <summary>
    /// Moved as a whole when the board slides on and off screen. The two transforms below parent
    /// the spawned tile and animal views.
    /// </summary>
    [SerializeField] private Transform boardTransform;
    [SerializeField] private Transform tilesTransform;
    [SerializeField] private Transform animalsTransform;
    /// <summary>
    /// World size of one cell. PointForCell, ConvertPoint, Awake and the fall timing all scale by
    /// these, and every loop and bound here uses 9 cells each way.
    /// </summary>
    public float TileWidth = 2.56f;
    public float TileHeight = 2.56f;

    /// <summary>
    /// The level controller clears this while animations run, and HandleInput returns at once while
    /// it is false.
    /// </summary>
    [HideInInspector]
    public bool userInteractionEnabled = true;

    // Звуки:
    [SerializeField] private AudioClip swapSound;
    [SerializeField] private AudioClip invalidSwapSound;
    [SerializeField] private AudioClip matchSound;
    [SerializeField] private AudioClip fallingAnimalSound;
    [SerializeField] private AudioClip addAnimalSound;

    // Префабы:
    [SerializeField] private GameObject scoreTextPrefab;
    [SerializeField] private GameObject tilePrefab;
    [SerializeField] private GameObject[] AnimalPrefabs;
    [SerializeField] private Canvas mainCanvas;
    private AudioSource audioSource;

    /// <summary>
    /// Receives each swipe from TrySwap. When unset, swipes are dropped.
    /// </summary>
    public Action<Swap> swipeHandler;

    // Константа для недействительных координат поля
    private const int INVALID_COLUMN_OR_ROW = -1;

    // Выбранное (обведенное рамкой) животное
    private Animal selectedAnimal;

    /// <summary>
    /// Cell where the current press started, or -1 when no press is active. The release reads it to
    /// choose a direction.
    /// </summary>
    private int swipeFromColumn;
    private int swipeFromRow;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();

        // Скрываем поле до того, как будут загружены уровни
        boardTransform.gameObject.SetActive(false);

        // Вычисляем центр - координаты левого нижнего угла поля
        Vector2 bottomLeft = new Vector2(-TileWidth * 9 / 2f, -TileHeight * 9 / 2f);

        // Смещаем игровой трансформ, содержащий все элементы поля
        tilesTransform.position = bottomLeft;
        // Both layers share this origin so grid-local coordinates line up. With 2.56-unit tiles it
        // is (-11.52, -11.52), which centres the 23.04-wide grid on the world origin.
        animalsTransform.position = bottomLeft;

        // Обнуляем начальные координаты свайпа
        swipeFromColumn = INVALID_COLUMN_OR_ROW;
        swipeFromRow = INVALID_COLUMN_OR_ROW;
    }

    void Update()
    {
        HandleInput();
    }

    /// <summary>
    /// Press and release arrive in separate frames and are linked only by the stored swipe start.
    /// </summary>
    void HandleInput()
    {
        // Если анимация идет, то пропускаем нажатия
        if (userInteractionEnabled == false) return;

        // Если нажали левую кнопку мыши - ищем животное и выбираем его
        if (Input.GetMouseButtonDown(0))
        {
            // Subtracting the layer position makes the point relative to the grid's bottom-left
            // corner, as ConvertPoint expects.
            Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition) - animalsTransform.position;
            int column, row;
            if (ConvertPoint(point, out column, out row))
            {
                // An empty cell yields null, so the press is ignored and the swipe start stays -1.
                Animal animal = level.AnimalForCell(column, row);
                if (animal != null)
                {
                    SelectAnimal(animal);
                    swipeFromColumn = column;
                    swipeFromRow = row;
                }
            }
        }
        
        // Every release ends the gesture: the selection is cleared and the start is reset, whether
        // or not a swap results.
        if (Input.GetMouseButtonUp(0))
        {
            // Сбрасываем выделение с выбранного
            if (swipeFromColumn != INVALID_COLUMN_OR_ROW)
            {
                DeselectAnimal();
            }

            // Если начальные координаты свайпа поля не действительны - ничего не перемещаем
            if (swipeFromColumn == INVALID_COLUMN_OR_ROW) return;

            // Если конечные координаты находятся на поле - пробуем поменять местами заголовки
            Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition) - animalsTransform.position;
            int column, row;
            if (ConvertPoint(point, out column, out row))
            {
                int horizontalDelta = 0, verticalDelta = 0;
                // Horizontal movement wins. A release at (5,4) after a press at (3,3) becomes one
                // step right to (4,3), whatever the distance.
                if (column < swipeFromColumn)  // свайп ВЛЕВО
                {
                    horizontalDelta = -1;
                }
                else if (column > swipeFromColumn) // свайп ВПРАВО
                {
                    horizontalDelta = 1;
                }
                else if (row < swipeFromRow) // свайп ВНИЗ
                {
                    verticalDelta = -1;
                }
                else if (row > swipeFromRow) // свайп ВВЕРХ
                {
                    verticalDelta = 1;
                }

                // Если горизонтальное или вертикальное смещение не 0 - меняем местами
                if (horizontalDelta != 0 || verticalDelta != 0)
                {
                    // TrySwap reads the stored start cell, so it must run before the reset below.
                    TrySwap(horizontalDelta, verticalDelta);
                    DeselectAnimal();
                    swipeFromColumn = INVALID_COLUMN_OR_ROW;
                }
            }
            // Обнуляем все координаты для пресечения повторных свайпов за всё нажатие
            swipeFromColumn = INVALID_COLUMN_OR_ROW;
            swipeFromRow = INVALID_COLUMN_OR_ROW;
        }
    }

    // Вычисляет точку для заданного размещения на поле
    Vector2 PointForCell(int column, int row)
    {
        // Centre of a cell in grid-local units. Cell (2,0) with 2.56 tiles gives (6.4, 1.28).
        return new Vector2(column * TileWidth + TileWidth / 2, row * TileHeight + TileHeight / 2f);
    }

    // Преобразует точку на экране от 0,0 в координаты поля столбцов и строк
    bool ConvertPoint(Vector2 point, out int column, out int row)
    {
        // Lower bounds are inclusive and upper bounds exclusive. Negatives are rejected first, so
        // the int cast truncates correctly: x = 5.2 gives column 2.
        if (point.x >= 0 && point.x < 9 * TileWidth && 
            point.y >= 0 && point.y < 9 * TileHeight)
        {
            column = (int)(point.x / TileWidth);
            row = (int)(point.y / TileHeight);
            return true;
        }
        // Out parameters must be assigned even on failure, so the invalid marker is used.
        column = INVALID_COLUMN_OR_ROW;
        row = INVALID_COLUMN_OR_ROW;
        return false;
    }

    // Пытается обменять местами животных
    void TrySwap(int horizontalDelta, int verticalDelta)
    {
        // The target is one step from the press start. Moves off the 9×9 grid are discarded below.
        int toColumn = swipeFromColumn + horizontalDelta;
        int toRow = swipeFromRow + verticalDelta;

        // Сперва проверяем, что мы двигаем животного в пределах поля
        if (toColumn < 0 || toColumn >= 9) return;
        if (toRow < 0 || toRow >= 9) return;

        // Проверяем, не является ли клетка, в которую перемещается животное пустой
        Animal toAnimal = level.AnimalForCell(toColumn, toRow);
        // A swipe into an empty cell is dropped. The source cell was checked non-null at press
        // time.
        if (toAnimal == null) return;

        Animal fromAnimal = level.AnimalForCell(swipeFromColumn, swipeFromRow);

        // Создаем и передаем событие обработчику что бы поменять животных местами
        if (swipeHandler != null)
        {
            // Only reports the request; the handler decides legality and updates the level.
            Swap swap = new Swap();
            swap.firstAnimal = fromAnimal;
            swap.secondAnimal = toAnimal;
            swipeHandler(swap);
        }
    }

    // Выделяет выбранного животного
    void SelectAnimal(Animal animal)
    {
        // Selected forwards to the view, so the animal must have one.
        animal.Selected = true;
        selectedAnimal = animal;
    }

    // Отменяет выделение выбранного животного
    void DeselectAnimal()
    {
        // Does nothing when no animal is selected, so it can be called on every release.
        if (selectedAnimal != null)
        {
            selectedAnimal.Selected = false;
            selectedAnimal = null;
        }
    }

    public void AddViewsForAnimals(HashSet<Animal> animals)
    {
        foreach (Animal animal in animals)
        {
            AddViewsForAnimal(animal);
        }
    }

    /// <summary>
    /// Spawns a tile only where the level has one, so holes in the layout stay blank. Existing
    /// tiles are not removed here.
    /// </summary>
    public void AddViewsForTiles()
    {
        for (int row = 0; row < 9; row++)
        {
            for (int column = 0; column < 9; column++)
            {
                if (level.TileForCell(column, row) != null)
                {
                    GameObject tile = tilePrefab.Spawn(tilesTransform, PointForCell(column, row));
                    // Gives the tile its parent's layer whatever the prefab's layer, so
                    // layer-based camera culling treats all tiles alike.
                    tile.layer = tilesTransform.gameObject.layer;
                }
            }
        }
    }

    /// <summary>
    /// Moves the two views to each other's positions over 0.3 s. Both targets are read when the
    /// tweens are created, before either view moves.
    /// </summary>
    public void AnimateSwap(Swap swap, Action completion)
    {
        // Помещаем первое животное на передний план
        swap.firstAnimal.view.GetComponent<SpriteRenderer>().sortingOrder = 1;
        // Sorting order 1 over 0 keeps the first animal drawn on top while they cross.
        swap.secondAnimal.view.GetComponent<SpriteRenderer>().sortingOrder = 0;

        // Меняем их местами - тривиально
        swap.firstAnimal.view.transform.DOMove(swap.secondAnimal.view.transform.position, 0.3f)
                                       .SetEase(Ease.InOutQuad)
                                       .OnComplete(() => completion());
        // Completion hangs only on the first tween. Both last 0.3 s, so they finish together.
        swap.secondAnimal.view.transform.DOMove(swap.firstAnimal.view.transform.position, 0.3f)
                                        .SetEase(Ease.InOutQuad);

        // Проигрываем звук
        audioSource.PlayOneShot(swapSound);

    }

    /// <summary>
    /// Yoyo with two loops goes out in 0.2 s and back in 0.2 s. Completion fires after 0.4 s with
    /// both views back at their original cells.
    /// </summary>
    public void AnimateInvalidSwap(Swap swap, Action completion)
    {
        // Анимируем два животных на поле - меняем их местами и возвращаем обратно, запуская по окончании анимации
        // завершающий анимацию блок
        swap.firstAnimal.view.GetComponent<SpriteRenderer>().sortingOrder = 1;
        swap.secondAnimal.view.GetComponent<SpriteRenderer>().sortingOrder = 0;

        swap.firstAnimal.view.transform.DOMove(swap.secondAnimal.view.transform.position, 0.2f)
                                       .SetEase(Ease.InOutQuad)
                                       .SetLoops(2, LoopType.Yoyo)
                                       .OnComplete(() => completion());

        swap.secondAnimal.view.transform.DOMove(swap.firstAnimal.view.transform.position, 0.2f)
                                        .SetEase(Ease.InOutQuad)
                                        .SetLoops(2, LoopType.Yoyo);

        // Проигрываем звук
        audioSource.PlayOneShot(invalidSwapSound);
    }


    /// <summary>
    /// Shows a score label per chain and shrinks each matched view to 0.1 scale over 0.3 s, then
    /// recycles the view and clears animal.view.
    /// </summary>
    public void AnimateMatchedAnimals(HashSet<Chain> chains, Action completion)
    {
        foreach (Chain chain in chains)
        {
            // Runs before any shrink tween finishes, so the chain's end views still exist for
            // positioning.
            AnimateScoreForChain(chain);
            foreach (Animal animal in chain.Animals())
            {
                // Unity's bool conversion skips animals whose view is null or destroyed.
                if (animal.view)
                {
                    // Local copy, so the callback recycles this view even after animal.view
                    // changes.
                    AnimalView animalView = animal.view;
                    animal.view.transform.DOScale(0.1f, 0.3f)
                                         .SetEase(Ease.InOutQuad)
                                         .OnComplete(() =>
                                                     {
                                                         // Anim complete:
                                                         animalView.Recycle();
                                                         animal.view = null;
                                                     });
                }
            }
        }

        audioSource.PlayOneShot(matchSound);

        // A 0.3 s tween of the board's own scale to one acts as a timer, so completion fires when
        // the shrink tweens end.
        transform.DOScale(Vector3.one, 0.3f).OnComplete(() => completion());
    }

    /// <summary>
    /// Within each column list, the animal at index i waits 0.05 + 0.15·i s and falls for 0.1 s per
    /// tile of distance.
    /// </summary>
    public void AnimateFallingAnimals(List<List<Animal>> columns, Action completion)
    {
        float longestDuration = 0;
        foreach (List<Animal> array in columns)
        {
            int index = 0;
            foreach (Animal animal in array)
            {
                Vector2 newPosition = PointForCell(animal.column, animal.row);
                float delay = 0.05f + 0.15f * index;
                // Distance runs from the view's current position to the cell already stored in the
                // animal. For example, a view three tiles above its cell at index 2 starts at 0.35
                // s and lands at 0.65 s.
                float duration = ((animal.view.transform.localPosition.y - newPosition.y) / TileHeight) * 0.1f;
                // Tracks the latest landing across all columns for the completion timer.
                longestDuration = Mathf.Max(longestDuration, duration + delay);
                animal.view.transform.DOLocalMove(newPosition, duration)
                    .SetDelay(delay).SetEase(Ease.InOutQuad).OnStart(() =>
                    {
                        // The sound plays as each fall starts, after its delay.
                        audioSource.PlayOneShot(fallingAnimalSound);
                    });
                index++;
            }
        }

        // Same scale-tween timer. With no columns it runs for 0 s.
        transform.DOScale(Vector3.one, longestDuration).OnComplete(() => completion());
    }


    /// <summary>
    /// Places the label halfway between the chain's first and last animals and one unit lower,
    /// floats it up one unit over 0.7 s, then recycles it.
    /// </summary>
    private void AnimateScoreForChain(Chain chain)
    {
        //Figure out where to place it
        Animal firstAnimal = chain.Animals()[0];
        // Needs a non-empty chain whose end animals still have views.
        Animal lastAnimal = chain.Animals()[chain.Animals().Count - 1];
        Vector2 centerPosition = (firstAnimal.view.transform.position + lastAnimal.view.transform.position) / 2 + new Vector3(0.0f, -1f, 0.0f);
        
        // instantiate score effect
        GameObject scoreText = scoreTextPrefab.Spawn(mainCanvas.transform);
        scoreText.transform.position = centerPosition;
        scoreText.GetComponent<Text>().text = chain.score.ToString();

        //animate score position and destroy
        scoreText.transform.DOBlendableMoveBy(new Vector2(0, 1), 0.7f).SetEase(Ease.InOutQuad).OnComplete(() => scoreText.Recycle());
    }

    /// <summary>
    /// DOComplete first finishes any pending slide, so its relative move cannot stack onto this
    /// one.
    /// </summary>
    public void AnimateStartGame()
    {
        // Для корректной работы завершаем анимацию игрового поля
        boardTransform.DOComplete();
        boardTransform.gameObject.SetActive(true);
        // Starts Screen.height units above and slides down by the same amount, ending at y = 0.
        // The pixel height is used as a world distance.
        boardTransform.position = new Vector2(0, Screen.height);
        boardTransform.DOBlendableMoveBy(new Vector2(0, -Screen.height), 0.3f).SetEase(Ease.InOutQuad);
    }

    /// <summary>
    /// Relative slide down by Screen.height. The board stays active after the move.
    /// </summary>
    public void AnimateGameOver()
    {
        boardTransform.DOBlendableMoveBy(new Vector2(0, -Screen.height), 0.3f).SetEase(Ease.InOutQuad);
    }

    public void RemoveAllTileViews()
    {
        int childCount = tilesTransform.childCount;
        // Walks from the last child down, so indices not yet visited stay valid when a recycled
        // child leaves this parent.
        for (int i = childCount - 1; i >= 0; i--)
        {
            tilesTransform.GetChild(i).Recycle();
        }
    }

    public void RemoveAllAnimalViews()
    {
        int childCount = animalsTransform.childCount;
        // Same backward walk as RemoveAllTileViews.
        for (int i = childCount - 1; i >= 0; i--)
        {
            animalsTransform.GetChild(i).Recycle();
        }
    }

}
