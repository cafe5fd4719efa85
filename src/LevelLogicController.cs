using System;
using System.Collections.Generic;
using UnityEngine;

using GoogleMobileAds.Api;

public class LevelLogicController : LogicController {

    // Основная область и логика игрового поля - подход MVC
    [SerializeField] private BoardController boardController;

    // Контроллер пользовательского интерфейса
    [SerializeField] private LevelUIController levelUIController;

    // Текущий уровень
    private Level level;

    // Количество ходов до окончания раунда
    private int movesLeft;

    // Текущее количество очков
    private int score;

    [SerializeField] private int levelsCount = 30;
    private RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// Set when the player asked for a video that was not yet loaded, so it shows as soon as
    /// loading finishes.
    /// </summary>
    private bool m_showVideoNow;
    /// <summary>
    /// Guards against issuing a second load while one is already pending.
    /// </summary>
    private bool m_isLoading = false;

    private InterstitialAd m_passLevelAds;
    /// <summary>
    /// True after a failed load; the shuffle button then shuffles for free instead of waiting on a
    /// video.
    /// </summary>
    private bool m_loadingFailed = false;

    void Start()
    {
        InitializeAds();

        // The level must exist before the handlers below and StartGame use it.
        LoadLevel();

        // Задаем обработчик для свайпов на доске (boardController)
        boardController.swipeHandler = (Swap swap) =>
        {

            // Пока анимация свайпа не проиграна, запрещаем свайпы
            boardController.userInteractionEnabled = false;

            // Деактивируем кнопку мешалки, что бы нельзя было её нажать
            // перед окончанием анимации свайпа
            levelUIController.SetShuffleButtonInteractable(false);

            if (level.IsPossibleSwap(swap))
            {
                // The model is updated before the animation, so HandleMatches sees the swapped
                // board.
                level.PerformSwap(swap);
                boardController.AnimateSwap(swap, () =>
                {
                    // Проверяем совпадения после свайпа
                    HandleMatches();
                });
            }
            else
            {
                boardController.AnimateInvalidSwap(swap, () =>
                {
                    boardController.userInteractionEnabled = true;
                    // Активируем кнопку мешалки
                    levelUIController.SetShuffleButtonInteractable(true);
                });
            }
        };


        // Обработка нажатия на кнопку мешалки
        levelUIController.ShuffleButtonAction = () =>
        {
            if (m_loadingFailed)
            {
                Shuffle();
                // A free shuffle costs a move, the same as a rewarded one.
                DecrementMoves();
                // Asks for a video again, so the next shuffle can show one once it loads.
                RequestRewardVideo();
            }
            else
            {
                ShowRewardVideo();
            }
        };

        RequestRewardVideo();
        RequestInterstitial();

        // Начинаем первый уровень
        StartGame();
    }

    void InitializeAds()
    {
        // Same once-only guard as AdsLauncher, since either scene may start first.
        if (!AdsConfig.m_isInitialize)
        {
            MobileAds.SetiOSAppPauseOnBackground(true);
            MobileAds.Initialize(AdsConfig.m_admobAppID);
        }
        AdsConfig.m_isInitialize = true;

        // Shared singleton; handlers added here must be removed in OnDestroy.
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
    }

    void OnDestroy()
    {
        // Отписываемся от общего экземпляра видеорекламы, чтобы обработчики не копились между загрузками сцены
        if (rewardBasedVideo != null)
        {
            rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
        }
        // Уничтожаем межстраничную рекламу сцены, чтобы она и её обработчики не пережили контроллер
        if (m_passLevelAds != null)
        {
            m_passLevelAds.Destroy();
        }
    }

    // Загружаем Уровень
    void LoadLevel()
    {
        // Создаем уровень
        level = new Level();

        // Передаем уровень классу для отображения
        boardController.level = level;

        // Удаляем все графические представления клеток и создаем их заново
        boardController.RemoveAllTileViews();
        boardController.AddViewsForTiles();

        // Обновляем пользовательский интерфейс которая теперь является свойством корневого
        // контроллера UIController и где добавлены метки, отображающие целевые уровни очков
        levelUIController.SetLevelLabelText("Level " + Level.currentLevelNumber);
        levelUIController.SetTargetLabelText(level.targetScore.ToString());
    }

    // Запускаем игру
    void StartGame()
    {
        // Запускаем всё до начала
        levelUIController.SetLevelCompletePanelActive(false);
        levelUIController.SetTryAgainPanelActive(false);

        // Обновляем пользовательский интерфейс
        movesLeft = level.maximumMoves;
        score = 0;
        levelUIController.SetMovesLabelText(movesLeft.ToString());
        levelUIController.SetScoreLabelText(score.ToString());

        // Устанавливаем множитель объединений в 1
        level.ResetComboMultiplier();

        // Анимация старта и перемешивание
        boardController.AnimateStartGame();
        // Each start regenerates the animals, so a retry never replays the previous board.
        Shuffle();
    }

    // Перемешиваем, запускаем начальную генерацию
    void Shuffle()
    {
        boardController.RemoveAllAnimalViews();
        HashSet<Animal> newAnimals = level.Shuffle();
        boardController.AddViewsForAnimals(newAnimals);
    }
    
    // Обработчик объединений, основа игры, которая проверяет имеются ли объединения
    void HandleMatches()
    {
        // Получим коллекцию объединений
        HashSet<Chain> chains = level.RemoveMatches();

        // No chains ends the cascade; only here does a move get counted and input return.
        if (chains.Count == 0)
        {
            // Если совпадений нет, можно провести очередную проверку на возможные обмены
            StartNextTurn();
            return;
        }

        boardController.AnimateMatchedAnimals(chains, () =>
        {

            // Увеличиваем общее количество очков в соответствии с объединениями
            foreach (Chain chain in chains)
            {
                score += chain.score;
            }
            levelUIController.SetScoreLabelText(score.ToString());

            // Животные сдвигаются к низу для заполнения образовавшихся свободных мест
            List<List<Animal>> columns = level.FillHoles();
            boardController.AnimateFallingAnimals(columns, () =>
            {

                // Добавляем новые животные для заполнения пустого пространства
                columns = level.TopAnimals();
                boardController.AnimateNewAnimals(columns, () =>
                {

                    // Получающиеся в результате каскады объединений обработаны через рекурсивный метод
                    HandleMatches();
                });
                
            });
        });
    }

    // Логика для запуска следующей фазы цикла, в которой после перемещения животных можно свайпать
    // Метод проверяет, имеются ли возможности для обменов в текущей позиции
    void StartNextTurn()
    {
        // Сбрасываем множитель объединений животных
        level.ResetComboMultiplier();

        // Проверяем текущую конфигурацию на предмет возможного решения
        level.DetectPossibleSwaps();

        // Разрешаем свайпы после окончания анимации свайпов
        boardController.userInteractionEnabled = true;

        // Активируем кнопку мешалки
        levelUIController.SetShuffleButtonInteractable(true);

        // Уменьшаем количество попыток (свайпов)
        DecrementMoves();
    }

    void DecrementMoves()
    {
        // Counted after the whole cascade, so the win check below sees the final score.
        movesLeft--;
        levelUIController.SetMovesLabelText(movesLeft.ToString());

        // Если получили очки - показываем попап завершения уровня
        if (score >= level.targetScore)
        {
            ShowLevelCompletePopup();
        }
        // если кончились ходы - показываем попап попробовать еще раз
        else if (movesLeft == 0)
        {
            ShowTryAgainPopup();
        }
    }

    void ShowTryAgainPopup()
    {
        // Анимируем окончание игры
        boardController.AnimateGameOver();

        // Запрещаем пользовательские нажатия - свайпы и всё такое
        boardController.userInteractionEnabled = false;

        // Сообщаем контроллеру интерфейса об отображении UI-элемента, а затем скрываем кнопку мешалки
        levelUIController.SetTryAgainPanelActive(true);
        levelUIController.SetShuffleButtonActive(false);
    }

    void ShowLevelCompletePopup()
    {
        // Анимируем окончание игры
        boardController.AnimateGameOver();

        // Запрещаем пользовательские нажатия - свайпы и всё такое
        boardController.userInteractionEnabled = false;

        // Сообщаем контроллеру интерфейса об отображении UI-элемента, а затем скрываем кнопку мешалки
        levelUIController.SetLevelCompletePanelActive(true);
        levelUIController.SetShuffleButtonActive(false);
    }

    public void HideTryAgainPopup()
    {
        boardController.userInteractionEnabled = true;
        levelUIController.SetTryAgainPanelActive(false);
        levelUIController.SetShuffleButtonActive(AdsConfig.m_showRewardVideo);
        StartGame();
    }

    public void HideLevelCompletePopup()
    {
        boardController.userInteractionEnabled = true;
        levelUIController.SetLevelCompletePanelActive(false);
        levelUIController.SetShuffleButtonActive(AdsConfig.m_showRewardVideo);
        Level.currentLevelNumber++;
        // After the last level the number resets to 0 and the menu loads.
        if (Level.currentLevelNumber > levelsCount)
        {
            Level.currentLevelNumber = 0;
            LoadMenu();
        }
        else
        {
            LoadLevel();
            StartGame();
            // Interstitial only on even levels from 4 upward: 4, 6, 8, and so on.
            if (Level.currentLevelNumber > 2 && Level.currentLevelNumber % 2 == 0)
            {
                ShowInterstitial();
            }
        }
    }

    public void LoadMenu()
    {
        // The scene name must match the build settings.
        Application.LoadLevel("Menu");
    }






    void RequestRewardVideo()
    {
        if (m_isLoading)
        {
            return;
        }

        AdRequest request = new AdRequest.Builder().Build();
        // Load the rewarded video ad with the request.
        this.rewardBasedVideo.LoadAd(request, AdsConfig.m_admobVideoFlushCell);

        m_isLoading = true;
        // A fresh attempt clears the failure state, so shuffling needs a video again until it
        // fails.
        m_loadingFailed = false;
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        if (m_showVideoNow && 
            this.rewardBasedVideo.IsLoaded())
        {
            this.rewardBasedVideo.Show();
            m_showVideoNow = false;
        }
        m_isLoading = false;
        // With m_isLoading cleared, a later request can load again after close.
        m_loadingFailed = false;
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleRewardBasedVideoFailedToLoad event received with message: "
                            + args.Message);
        // The load has ended, so a later request can load again; a video asked for while it was
        // pending is not shown later.
        m_isLoading = false;
        m_showVideoNow = false;
        m_loadingFailed = true;
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // The reward is granted on this event, not on close, so closing early gives nothing.
        Shuffle();
        DecrementMoves();
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        RequestRewardVideo();
    }

    void ShowRewardVideo()
    {
        if (this.rewardBasedVideo.IsLoaded())
        {
            this.rewardBasedVideo.Show();
        }
        else
        {
            RequestRewardVideo();
            // Set after the request, which is a no-op while a load is pending; the load handler
            // shows the video.
            m_showVideoNow = true;
        }
    }




    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }


    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        // Preloads the next interstitial right after one is closed.
        RequestInterstitial();
    }

    private void RequestInterstitial()
    {
        // Initialize an InterstitialAd.
        if (m_passLevelAds != null)
        {
            m_passLevelAds.Destroy();
        }
        m_passLevelAds = new InterstitialAd(AdsConfig.m_admobInterstitialPassLevel);
        m_passLevelAds.OnAdLoaded += HandleInterstitialLoaded;
        m_passLevelAds.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        m_passLevelAds.OnAdClosed += HandleInterstitialClosed;

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();

        // Load the interstitial with the request.
        m_passLevelAds.LoadAd(request);
    }

    void ShowInterstitial()
    {
        if (m_passLevelAds.IsLoaded())
            m_passLevelAds.Show();
        else
            RequestInterstitial();
    }
}
