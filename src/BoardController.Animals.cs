using System;
using System.Collections.Generic;

using DG.Tweening;
using UnityEngine;

public partial class BoardController {

    public void AddViewsForAnimal(Animal animal)
    {
        GameObject view = AnimalPrefabs[(int)animal.animalType].Spawn(animalsTransform, PointForCell(animal.column, animal.row));
        // Вид из пула мог остаться уменьшенным после анимации совпадения
        view.transform.localScale = Vector3.one;
        animal.view = view.GetComponent<AnimalView>();
    }

    public void AnimateNewAnimals(List<List<Animal>> columns, Action completion)
    {
        float longestDuration = 0;
        foreach (List<Animal> array in columns)
        {
            int index = 0;
            foreach (Animal animal in array)
            {
                // Новое животное появляется над верхним рядом поля и падает в свою клетку
                AddViewsForAnimal(animal);
                animal.view.transform.localPosition = PointForCell(animal.column, 9);
                float delay = 0.1f + 0.2f * (array.Count - index - 1);
                float duration = (9 - animal.row) * 0.1f;
                longestDuration = Mathf.Max(longestDuration, duration + delay);
                animal.view.transform.DOLocalMove(PointForCell(animal.column, animal.row), duration)
                    .SetDelay(delay).SetEase(Ease.InOutQuad).OnStart(() =>
                    {
                        audioSource.PlayOneShot(addAnimalSound);
                    });
                index++;
            }
        }

        // Таймер ждет, пока приземлится последнее животное
        transform.DOScale(Vector3.one, longestDuration).OnComplete(() => completion());
    }
}
