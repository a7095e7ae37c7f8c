// Stand-in for the identity server's application services behind IClientAppService,
// IIdentityResourceAppService, IApiResourceAppService, IApiScopeAppService and
// IIdentityServerClaimTypeAppService, which no registry here serves: each keeps its records in a
// singleton in-memory store and hands out copies, so a page's edits reach the store only through
// CreateAsync and UpdateAsync. Claim types come from configuration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Volo.Abp.Application.Dtos;
using Volo.Abp.IdentityServer.ApiResource;
using Volo.Abp.IdentityServer.ApiResource.Dtos;
using Volo.Abp.IdentityServer.ApiScope;
using Volo.Abp.IdentityServer.ApiScope.Dtos;
using Volo.Abp.IdentityServer.ClaimType;
using Volo.Abp.IdentityServer.ClaimType.Dtos;
using Volo.Abp.IdentityServer.Client;
using Volo.Abp.IdentityServer.Client.Dtos;
using Volo.Abp.IdentityServer.IdentityResource;
using Volo.Abp.IdentityServer.IdentityResource.Dtos;

namespace Volo.Abp.IdentityServer.InMemory
{
    /// <summary>
    /// None of these methods checks a permission, unlike the package's services, which demand the
    /// identity server permissions through authorization attributes. Records also vanish when the
    /// process ends, where the package keeps them in a database through repositories.
    /// </summary>
    public abstract class InMemoryAppService<TDto> where TDto : class
    {
        private readonly List<TDto> records = new();

        protected abstract Guid IdOf(TDto dto);

        protected abstract string[] NamesOf(TDto dto);

        /// <summary>
        /// Copies a DTO through JSON as the given type: properties of the same name are taken over.
        /// </summary>
        protected static T Copy<T>(object source, Type asType = null) =>
            JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(source, asType ?? source.GetType()));

        /// <summary>
        /// Matches come back in the order they were added, with no sorting. The package sorts by
        /// the request's Sorting field, which this input type does not carry.
        /// </summary>
        public PagedResultDto<TDto> GetPage(string filter, PagedAndSortedResultRequestDto input)
        {
            lock (records)
            {
                var matches = records.Where(x => filter.IsNullOrEmpty() || NamesOf(x)
                    .Any(n => n != null && n.Contains(filter, StringComparison.OrdinalIgnoreCase))).ToList();
                return new PagedResultDto<TDto>
                {
                    TotalCount = matches.Count,
                    Items = matches.Skip(input.SkipCount).Take(input.MaxResultCount).Select(x => Copy<TDto>(x)).ToList()
                };
            }
        }

        public Task<List<TDto>> GetAllListAsync()
        {
            lock (records) return Task.FromResult(records.Select(x => Copy<TDto>(x)).ToList());
        }

        public Task<TDto> GetAsync(Guid id)
        {
            // An id that is not stored makes Single throw InvalidOperationException here, where
            // the package's services throw EntityNotFoundException.
            lock (records) return Task.FromResult(Copy<TDto>(records.Single(x => IdOf(x) == id)));
        }

        public Task DeleteAsync(Guid id)
        {
            lock (records) records.RemoveAll(x => IdOf(x) == id);
            return Task.CompletedTask;
        }

        protected Task<TDto> AddAsync(TDto dto)
        {
            lock (records) records.Add(dto);
            return Task.FromResult(Copy<TDto>(dto));
        }

        /// <summary>
        /// Replaces the stored record's fields with those the update input carries; the fields it
        /// does not carry keep their stored values.
        /// </summary>
        protected Task<TDto> UpdateAsync(Guid id, object input, Type asType, Action<TDto> complete = null)
        {
            lock (records)
            {
                // An id that is not stored leaves index at -1, so records[index] throws
                // ArgumentOutOfRangeException here, where the package's services throw
                // EntityNotFoundException.
                var index = records.FindIndex(x => IdOf(x) == id);
                var node = JsonSerializer.SerializeToNode(records[index]).AsObject();
                foreach (var field in JsonSerializer.SerializeToNode(input, asType).AsObject())
                {
                    node[field.Key] = field.Value?.DeepClone();
                }

                var updated = node.Deserialize<TDto>();
                complete?.Invoke(updated);
                records[index] = updated;
                return Task.FromResult(Copy<TDto>(updated));
            }
        }
    }

    public class InMemoryClientAppService : InMemoryAppService<ClientWithDetailsDto>, IClientAppService
    {
        protected override Guid IdOf(ClientWithDetailsDto dto) => dto.Id;

        protected override string[] NamesOf(ClientWithDetailsDto dto) => [dto.ClientId, dto.ClientName];

        public Task<PagedResultDto<ClientWithDetailsDto>> GetListAsync(GetClientListInput input) =>
            Task.FromResult(GetPage(input.Filter, input));

        public Task<ClientWithDetailsDto> CreateAsync(CreateClientDto input)
        {
            var client = Copy<ClientWithDetailsDto>(input);
            client.Id = Guid.NewGuid();
            client.Enabled = true;
            client.RedirectUris = input.CallbackUrl.IsNullOrEmpty() ? new() : [new() { RedirectUri = input.CallbackUrl }];
            client.PostLogoutRedirectUris = input.LogoutUrl.IsNullOrEmpty() ? new() : [new() { PostLogoutRedirectUri = input.LogoutUrl }];
            client.AllowedScopes = (input.Scopes ?? []).Select(x => new ClientScopeDto { Scope = x }).ToList();
            client.ClientSecrets = (input.Secrets ?? []).ToList();
            return AddAsync(client);
        }

        public Task<ClientWithDetailsDto> UpdateAsync(Guid id, UpdateClientDto input) =>
            UpdateAsync(id, input, typeof(ClientSettingsDto), client =>
            {
                client.ClientSecrets = (input.ClientSecrets ?? []).ToList();
                client.Claims = (input.Claims ?? []).ToList();
                client.Properties = (input.Properties ?? []).ToList();
                client.AllowedGrantTypes = (input.AllowedGrantTypes ?? []).Select(x => new ClientGrantTypeDto { GrantType = x }).ToList();
                client.IdentityProviderRestrictions = (input.IdentityProviderRestrictions ?? []).Select(x => new ClientIdPRestrictionDto { Provider = x }).ToList();
                client.AllowedScopes = (input.Scopes ?? []).Select(x => new ClientScopeDto { Scope = x }).ToList();
                client.AllowedCorsOrigins = (input.AllowedCorsOrigins ?? []).Select(x => new ClientCorsOriginDto { Origin = x }).ToList();
                client.RedirectUris = (input.RedirectUris ?? []).Select(x => new ClientRedirectUriDto { RedirectUri = x }).ToList();
                client.PostLogoutRedirectUris = (input.PostLogoutRedirectUris ?? []).Select(x => new ClientPostLogoutRedirectUriDto { PostLogoutRedirectUri = x }).ToList();
            });
    }

    public class InMemoryIdentityResourceAppService : InMemoryAppService<IdentityResourceWithDetailsDto>, IIdentityResourceAppService
    {
        protected override Guid IdOf(IdentityResourceWithDetailsDto dto) => dto.Id;

        protected override string[] NamesOf(IdentityResourceWithDetailsDto dto) => [dto.Name, dto.DisplayName];

        public Task<PagedResultDto<IdentityResourceWithDetailsDto>> GetListAsync(GetIdentityResourceListInput input) =>
            Task.FromResult(GetPage(input.Filter, input));

        public Task<IdentityResourceWithDetailsDto> CreateAsync(CreateIdentityResourceDto input)
        {
            var resource = Copy<IdentityResourceWithDetailsDto>(input);
            resource.Id = Guid.NewGuid();
            return AddAsync(resource);
        }

        public Task<IdentityResourceWithDetailsDto> UpdateAsync(Guid id, UpdateIdentityResourceDto input) =>
            UpdateAsync(id, input, typeof(UpdateIdentityResourceDto));
    }

    public class InMemoryApiResourceAppService : InMemoryAppService<ApiResourceWithDetailsDto>, IApiResourceAppService
    {
        protected override Guid IdOf(ApiResourceWithDetailsDto dto) => dto.Id;

        protected override string[] NamesOf(ApiResourceWithDetailsDto dto) => [dto.Name, dto.DisplayName];

        public Task<PagedResultDto<ApiResourceWithDetailsDto>> GetListAsync(GetApiResourceListInput input) =>
            Task.FromResult(GetPage(input.Filter, input));

        public Task<ApiResourceWithDetailsDto> CreateAsync(CreateApiResourceDto input)
        {
            var resource = Copy<ApiResourceWithDetailsDto>(input);
            resource.Id = Guid.NewGuid();
            resource.Enabled = true;
            return AddAsync(resource);
        }

        public Task<ApiResourceWithDetailsDto> UpdateAsync(Guid id, UpdateApiResourceDto input) =>
            UpdateAsync(id, input, typeof(UpdateApiResourceDto));
    }

    public class InMemoryApiScopeAppService : InMemoryAppService<ApiScopeWithDetailsDto>, IApiScopeAppService
    {
        protected override Guid IdOf(ApiScopeWithDetailsDto dto) => dto.Id;

        protected override string[] NamesOf(ApiScopeWithDetailsDto dto) => [dto.Name, dto.DisplayName];

        public Task<PagedResultDto<ApiScopeWithDetailsDto>> GetListAsync(GetApiScopeListInput input) =>
            Task.FromResult(GetPage(input.Filter, input));

        public Task<ApiScopeWithDetailsDto> CreateAsync(CreateApiScopeDto input)
        {
            var scope = Copy<ApiScopeWithDetailsDto>(input);
            scope.Id = Guid.NewGuid();
            return AddAsync(scope);
        }

        public Task<ApiScopeWithDetailsDto> UpdateAsync(Guid id, UpdateApiScopeDto input) =>
            UpdateAsync(id, input, typeof(UpdateApiScopeDto));
    }

    /// <summary>
    /// Names are read from configuration again on every call, unlike the package, which lists the
    /// claim types kept in the identity store.
    /// </summary>
    public class ConfiguredClaimTypeAppService(IConfiguration configuration) : IIdentityServerClaimTypeAppService
    {
        public Task<List<IdentityClaimTypeDto>> GetListAsync() =>
            Task.FromResult((configuration.GetSection("StandIns:ClaimTypes").Get<string[]>() ?? [])
                .Select(x => new IdentityClaimTypeDto { Name = x }).ToList());
    }
}
